// Stand-in for the Google Analytics v4 Unity plugin's tracker component: sends nothing, each hit is only logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	private static void LogHit(string what)
	{
		Debug.Log("[GoogleAnalytics] " + what);
	}

	public void DispatchHits()
	{
		LogHit("dispatch hits");
	}

	public void StartSession()
	{
		LogHit("start session");
	}

	public void StopSession()
	{
		LogHit("stop session");
	}

	public void LogScreen(string title)
	{
		LogHit("screen " + title);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		LogHit(builder.ToString());
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogHit(string.Format("event {0}/{1}/{2} value {3}", eventCategory, eventAction, eventLabel, value));
	}

	public void LogTiming(TimingHitBuilder builder)
	{
		// This stub ignores the builder and logs a fixed line; the plugin sends the builder's
		// timing hit.
		LogHit("timing (builder)");
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		LogHit(string.Format("timing {0}/{1}/{2} {3} ms", timingCategory, timingName, timingLabel, timingInterval));
	}

	public void LogTransaction(TransactionHitBuilder builder)
	{
		LogHit(builder.ToString());
	}

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		LogHit(string.Format("transaction {0} ({1}) revenue {2} tax {3} shipping {4} {5}", transID, affiliation, revenue, tax, shipping, currencyCode));
	}

	public void LogItem(ItemHitBuilder builder)
	{
		LogHit(builder.ToString());
	}

	public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
	{
		LogHit(string.Format("item {0}: {1} sku {2} category {3} price {4} x{5}", transID, name, sku, category, price, quantity));
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		LogHit((isFatal ? "fatal exception " : "exception ") + exceptionDescription);
	}

	public void Dispose()
	{
		LogHit("dispose");
	}
}
