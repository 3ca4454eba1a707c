/*
 * Runs Google purchases with the same flow as the Apple agent, differing only in Platform. An
 * order id request to the game server gates the call to ZalvaLiaFramework.StoreWithProductID, and
 * ReceiveStoreCallback finishes the purchase. The pending flag, the last product and the caller's
 * callback carry the purchase across these asynchronous steps.
 */
using Iap;
using ZalviMex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UGui;
using Util;
using Obrivel;

namespace Iap
{
    /// <summary>
    /// Google agent. As with Apple, the purchase goes through ZalvaLiaFramework after the server
    /// issues an order id. Unity IAP only logs here.
    /// </summary>
    public class NetGoogleIapAgent : BaseIapAgent
    {
        /// <summary>
        /// Becomes true in InitializePurchasing; nothing here resets it.
        /// </summary>
        private bool bInit;
        private bool bPending;

        public NetGoogleIapAgent() : base()
        {
            Platform = EIapPlatform.Google;
            bInit = false;
            bPending = false;
        }

        public override bool IsPending
        {
            get { return bPending; }
        }

        public override bool IsInitialized
        {
            get { return bInit; }
        }

        /// <summary>
        /// No store setup happens; the product list goes unused and success is reported at once.
        /// </summary>
        public override void InitializePurchasing(List<ShopProduct> inProductList, System.Action<bool> inCallback = null)
        {
            InitializeCallback = inCallback;
            bInit = true;

            if (inCallback != null)
            {
                inCallback(true);
            }
        }

        /// <summary>
        /// Overwrites the per-purchase base fields, so only the most recent caller's callback
        /// survives. The verify retry count restarts at zero.
        /// </summary>
        public override void BuyProduct(ShopProduct inProduct, string inFriendId, System.Action<bool> inCallback = null)
        {
            PurchaseCallback = inCallback;
            LastShopProduct = inProduct;
            LastFriendId = inFriendId;
            IapVerifyRetryCount = 0;

            // A null product fails immediately and never touches the pending flag.
            if (inProduct == null)
            {
                Debug.Log("BaseIapAgent.BuyProduct,but ShopProduct is null");
                if (PurchaseCallback != null)
                {
                    PurchaseCallback(false);
                }
                PurchaseCallback = null;
                return;
            }

            if (IsInitialized)
            {
                // Pending covers the order id request and the store call. A rejected
                // order or ReceiveStoreCallback resets it.
                bPending = true;
                ManagerConnect.Iap.RequestIapOrderId(Platform, inProduct, delegate(bool inResult, ResponseIapOrderId inResponse)
                {
                    // can_buy == 0 selects the "product not available" text, and other failures
                    // select the order id error text.
                    if (!inResult || inResponse.can_buy == 0)
                    {
                        bPending = false;
                        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice
                            , LocalizeManager.Instance.GetMessage(inResponse.can_buy == 0 ? "IAP_PRODUCT_NOT_AVAILABLE" : "IAP_MOL_ORDERID_FAILE")
                            , null);
                        if (PurchaseCallback != null)
                        {
                            PurchaseCallback(false);
                        }
                        // Nulling the callback keeps it from firing twice.
                        PurchaseCallback = null;
                        return;
                    }

                    // ReceiveStoreCallback completes the purchase; the analytics label reads
                    // "Google:IapBuy".
                    Util.FrameworkManager.GetFramework<ZalvaLiaFramework>().StoreWithProductID(inProduct.IapProductId, ReceiveStoreCallback);
                    GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), (Platform) + ":" + eIapAction.IapBuy, inProduct.IapProductId, 0);
                });
            }
            else
            {
                if (PurchaseCallback != null)
                {
                    PurchaseCallback(false);
                }
                PurchaseCallback = null;
                Debug.LogWarning("BuyProductID FAIL. Not initialized.");
            }
        }

        public override PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs)
        {
            Debug.Log("NetGoogleIapAgent OnAgentProcessPurchase: " + inArgs.purchasedProduct.receipt);

            // Returning Pending keeps Unity IAP from completing the transaction here.
            return PurchaseProcessingResult.Pending;
        }

        void ReceiveStoreCallback(bool inResult, string inInfo)
        {
            // Reset before any UI, so a new purchase may start while the dialog is still showing.
            bPending = false;

            if (inResult)
            {
                LogSuccess(inInfo);
                // Both buttons trigger RequestBehind for the last product; "go to mail" also opens
                // MailBoxPanel.
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("IAP_NET_PURCHASE_SUCCESS"), LocalizeManager.Instance.GetMessage("IAP_NET_GO_MAIL"), LocalizeManager.Instance.GetMessage("IAP_NET_GO_BACK"), delegate(bool bOK)
                {
                    var iapManager = Util.FrameworkManager.GetFramework<IapManager>();

                    // When the request succeeds and ShopPanel is open, its IAP menu is refreshed.
                    ManagerConnect.Iap.RequestBehind(iapManager.IapAgent.Platform, LastShopProduct.IapProductId, delegate(bool bBehind, ResponseBehind response){
                        if (!bBehind) {
                            return;
                        }

                        var panel = CanvasControl.Instance.FindPanel<ShopPanel>();
                        if (panel != null) {
                            panel.ForceRefreshIapMenu();
                        }
                    });

                    if (bOK)
                    {
                        CanvasControl.Instance.ShowPanel<MailBoxPanel>("UGuiPrefabs/MailboxPanel");
                    }
                }, null);
            }
            else
            {
                LogFailed(inInfo);
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning, LocalizeManager.Instance.GetMessage("IAP_NET_PURCHASE_FAILED"), null);
                Debug.LogWarning("Net IAP failed: " + inInfo);
            }

            // Fires right after the dialog is shown, with the store result, regardless of the
            // user's later choice.
            if (PurchaseCallback != null)
            {
                PurchaseCallback(inResult);
            }
            PurchaseCallback = null;
        }
        /// <summary>
        /// Event label Platform:IapBuyStoreSuccess, with the product id or an empty string.
        /// </summary>
        protected void LogSuccess(string inInfo)
        {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreSuccess.ToString(), LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
        /// <summary>
        /// Mirrors LogSuccess with the IapBuyStoreFailed action.
        /// </summary>
        protected void LogFailed(string inError)
        {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreFailed, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
    }
}
