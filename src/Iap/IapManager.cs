/*
 * Chooses a purchase agent for the running platform, loads the IAP menu from the game server,
 * sorts it, and hands it to that agent to initialize. After that it forwards purchase requests and
 * SDK result strings to the same agent. IapAgent, IapProducts and MolExchangeRate are all set by
 * Intialize, so Intialize must run before BuyProduct or OnUASdkPurchaseResult; otherwise those
 * calls only log a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Iap
{
    public class IapManager : Util.Framework
    {
        /// <summary>
        /// 歸屬平台
        /// </summary>
        public BaseIapAgent IapAgent { get; protected set; }

        /// <summary>
        /// IAP道具清單
        /// </summary>
        public List<ShopProduct> IapProducts { get; protected set; }

        /// <summary>
        /// MOL->MOL幣 = 1:N
        /// </summary>
        public int MolExchangeRate { get; protected set; }

        /// <summary>
        /// Android and the Windows editor both use the Android type from IapSetting, and Apple
        /// platforms use NetAppleIapAgent. Any other platform, or an Android type with no case
        /// here, gets DefaultIapAgent.
        /// </summary>
        protected BaseIapAgent CrateAgent()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.WindowsEditor:

                    switch (IapSetting.Instance.AndoridIapType)
                    {
                        case EAndroidIapType.Google: return new NetGoogleIapAgent();
                        case EAndroidIapType.GD: return new GDIapAgent();
                        case EAndroidIapType.Mol: return new MolIapAgent();

                        default: break;
                    }

                    // An Android type with no case breaks out to the DefaultIapAgent return below.
                    break;

                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return new NetAppleIapAgent();
                default: break;
            }
            return new DefaultIapAgent();
        }

        public bool IsInitialized
        {
            get { return IapAgent != null && IapAgent.IsInitialized; }
        }

        /// <summary>
        /// Reports true while no agent exists, so callers treat an uninitialized manager as busy.
        /// </summary>
        public bool IsPending
        {
            get { return IapAgent == null || IapAgent.IsPending; }
        }

        public void Intialize(Action<bool> inCallback)
        {
            // The agent is created and given its manager before the menu request, so the response
            // handler can use it.
            IapAgent = CrateAgent();
            IapAgent.Manager = this;
            ManagerConnect.Iap.RequestIapMenu(IapAgent.Platform, delegate(bool inResult, ResponseIapMenu inResponse)
            {
                IapProducts = inResponse.menu;
                // Sorts by ascending SortOrder, then by Id on a tie. For example, (SortOrder 2, Id
                // 5) and (SortOrder 2, Id 3) end up as Id 3 first.
                IapProducts.Sort(delegate(ShopProduct x, ShopProduct y)
                {
                    var retVal = x.SortOrder.CompareTo(y.SortOrder);
                    if (retVal == 0)
                    {
                        retVal = x.Id.CompareTo(y.Id);
                    }
                    return retVal;
                });
                MolExchangeRate = inResponse.exchange;
                // inCallback is handed to the agent, so the caller hears the result of agent
                // initialization, not just the arrival of the menu.
                IapAgent.InitializePurchasing(IapProducts, inCallback);
            });
        }

        public void BuyProduct(ShopProduct inProduct, string inFriendId, System.Action<bool> inCallback)
        {
            if (IapAgent == null)
            {
                Debug.Log("IapAgent is null. Please call FrameworkManager.GetFramework<IapManager>().Intialize first.");
                // Reports failure so a caller waiting on the callback is not left hanging.
                if (inCallback != null) inCallback(false);
                return;
            }
            IapAgent.BuyProduct(inProduct, inFriendId, inCallback);
        }
        public void OnUASdkPurchaseResult(string inJsonResult)
        {
            if (IapAgent == null)
            {
                Debug.Log("IapAgent is null. Please call FrameworkManager.GetFramework<IapManager>().Intialize first.");
                return;
            }
            IapAgent.OnUASdkPurchaseResult(inJsonResult);
        }
        public void OnUASdkLog(string inLog)
        {
            Debug.Log(inLog);
        }
    }
}
