/*
 * Runs Apple purchases in two stages. BuyProduct first asks the game server for an order id. Once
 * the server allows the purchase, it calls ZalvaLiaFramework.StoreWithProductID.
 * ReceiveStoreCallback then ends the purchase: it clears the pending flag, shows a result dialog,
 * logs an analytics event and notifies the caller. The product and callback for the purchase in
 * progress are kept in base-class fields between these steps.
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
    /// Apple agent. The purchase goes through ZalvaLiaFramework.StoreWithProductID once the game
    /// server has issued an order id. Unity IAP's ProcessPurchase only logs here.
    /// </summary>
    public class NetAppleIapAgent : BaseIapAgent
    {
        /// <summary>
        /// Set by InitializePurchasing and never cleared in this class.
        /// </summary>
        private bool bInit;
        private bool bPending;

        public NetAppleIapAgent() : base()
        {
            Platform = EIapPlatform.Apple;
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
        /// Ignores the product list. The agent becomes ready at once and reports success
        /// synchronously.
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
        /// Each call overwrites PurchaseCallback and LastShopProduct. A second call before the
        /// first finishes therefore replaces the first caller's callback.
        /// </summary>
        public override void BuyProduct(ShopProduct inProduct, string inFriendId, System.Action<bool> inCallback = null)
        {
            PurchaseCallback = inCallback;
            LastShopProduct = inProduct;
            LastFriendId = inFriendId;
            IapVerifyRetryCount = 0;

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
                // Set before the order id request so IsPending stays true for the whole round
                // trip. A rejected order or ReceiveStoreCallback clears it.
                bPending = true;
                ManagerConnect.Iap.RequestIapOrderId(Platform, inProduct, delegate(bool inResult, ResponseIapOrderId inResponse)
                {
                    // can_buy of 0 shows the "not available" message; any other failure shows the
                    // order id failure message.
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
                        // Cleared after use so the callback fires at most once per purchase.
                        PurchaseCallback = null;
                        return;
                    }

                    // ReceiveStoreCallback is the store's completion handler. The analytics event
                    // label has the form "Apple:IapBuy".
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
            Debug.Log("NetAppleIapAgent OnAgentProcessPurchase: " + inArgs.purchasedProduct.receipt);

            // Pending tells Unity IAP that the purchase is not yet complete, so Unity IAP does not
            // finish it here.
            return PurchaseProcessingResult.Pending;
        }

        void ReceiveStoreCallback(bool inResult, string inInfo)
        {
            // Cleared first, so IsPending is already false while the result dialog is on screen.
            bPending = false;

            if (inResult)
            {
                LogSuccess(inInfo);
                // Either button sends RequestBehind. Only the "go to mail" choice (bOK true) also
                // opens the mailbox.
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("IAP_NET_PURCHASE_SUCCESS"), LocalizeManager.Instance.GetMessage("IAP_NET_GO_MAIL"), LocalizeManager.Instance.GetMessage("IAP_NET_GO_BACK"), delegate(bool bOK)
                {
                    var iapManager = Util.FrameworkManager.GetFramework<IapManager>();

                    // When the request succeeds, the shop panel refreshes its IAP menu if it is
                    // open; on failure nothing else happens.
                    ManagerConnect.Iap.RequestBehind(iapManager.IapAgent.Platform,LastShopProduct.IapProductId,delegate(bool bBehind , ResponseBehind response){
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

            // Runs as soon as the dialog is shown, not when the user dismisses it. The caller gets
            // the store result whichever button is pressed.
            if (PurchaseCallback != null)
            {
                PurchaseCallback(inResult);
            }
            PurchaseCallback = null;
        }
        /// <summary>
        /// The label is Platform:IapBuyStoreSuccess. The product id is empty when there is no last
        /// product.
        /// </summary>
        protected void LogSuccess(string inInfo)
        {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreSuccess.ToString(), LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
        /// <summary>
        /// Same event shape as LogSuccess, using IapBuyStoreFailed.
        /// </summary>
        protected void LogFailed(string inError)
        {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreFailed, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
    }
}
