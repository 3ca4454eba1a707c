using UnityEngine;
using Util;

namespace Obrivel
{
    public class GoogleAnalyticsSingleton : Singleton<GoogleAnalyticsSingleton>
    {

        protected GoogleAnalyticsSingleton()
        {

        }
        private GoogleAnalyticsV4 googleAnalytics;

        public void Initialize()
        {
            googleAnalytics = UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV4>();
            if (googleAnalytics)
            {
                googleAnalytics.DispatchHits();
            }
            else
            {
                Debug.LogWarning("GoogleAnalyticsV4 type not found.");
            }
        }

        public void StartSession()
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.StartSession();
#if UNITY_IPHONE
        googleAnalytics.DispatchHits ();
#endif
        }

        public void StopSession()
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.StopSession();
#if UNITY_IPHONE
        googleAnalytics.DispatchHits ();
#endif
        }

        public void LogScreen()
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogScreen(SceneHelper.GetActiveSceneName());
#if UNITY_IPHONE
        googleAnalytics.DispatchHits ();
#endif
        }

        public void LogEvent(EventHitBuilder inEvent)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogEvent(inEvent);
        }

        public void LogEvent(string inCategory, string inAction, string inLabel, long inValue = 0)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogEvent(inCategory, inAction, inLabel, inValue);
#if UNITY_IPHONE
        googleAnalytics.DispatchHits ();
#endif
        }

        public void LogTiming(string inCategory, long inInterval, string inName, string inLabel)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogTiming(inCategory, inInterval, inName, inLabel);
        }

        public void LogTiming(TimingHitBuilder inBuilder)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogTiming(inBuilder);
        }

        public void LogTransaction(TransactionHitBuilder inBuilder)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogTransaction(inBuilder);
        }

        public void LogTransaction(string inID, string inAffiliation, float inRevenue, float inTax, float inShipping, string inCode)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogTransaction(inID, inAffiliation, (double)inRevenue, (double)inTax, (double)inShipping, inCode);
#if UNITY_IPHONE
        googleAnalytics.DispatchHits ();
#endif
        }

        public void LogItem(ItemHitBuilder inBuilder)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogItem(inBuilder);
        }

        public void LogItem(string inID, string inName, string inSKU, string inCategory, double inPrice, long inQuantity)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogItem(inID, inName, inSKU, inCategory, inPrice, inQuantity);
        }

        public void LogException(string inMessage, bool bFatal)
        {
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.LogException(inMessage, bFatal);
        }

        public void Dispose()
        {
            Debug.LogWarning("GoogleAnalyticsSingleton Dispose() called.");
            if (googleAnalytics == null)
            {
                return;
            }

            googleAnalytics.Dispose();
        }
    }
}
