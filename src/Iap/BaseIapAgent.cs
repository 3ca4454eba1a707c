/*
 * Drives in-app purchases through Unity IAP. It registers products, gets an order id from the
 * server, starts the store purchase, then sends the store receipt for server verification before
 * confirming it with the store. Unity IAP calls the public IStoreListener methods, which forward
 * to virtual OnAgent* hooks so platform subclasses can parse receipts and call DoIapVerify. State
 * is shared across these asynchronous steps: BuyProduct sets PurchaseCallback and the Last*
 * properties, which are read when the store and server answer. ProcessPurchase sets
 * PendingProduct, and only verification clears it. Each BuyProduct call overwrites that state, and
 * IsPending refuses new buys while a store purchase awaits confirmation.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UGui;
using Obrivel;

namespace Iap {
    public abstract class BaseIapAgent : IStoreListener {
        /**IAP Verify 최대 재시도 회수*/
        public const int IapVerifyMaxRetryCount = 2;

        /**Iap초기화시 외부 CallBack함수*/
        protected Action<bool> InitializeCallback;
        /**Iap구매후 UI 처리해줄 CallBack함수*/
        protected Action<bool> PurchaseCallback;
        /**IAP Verify 재시도횟수*/
        protected int IapVerifyRetryCount;

        private static Action<bool> verifyResultCallback;

        /**IapAgent플렛폼*/
        public EIapPlatform Platform { get; protected set; }
        /**IAB Sdk StoreController*/
        public IStoreController StoreController { get; protected set; }
        /**IAB Sdk ExtensionProvider*/
        public IExtensionProvider StoreExtensionProvider { get; protected set; }
        /** Iap Product에 Pending Product, StoreController.ConfirmPendingPurchase 구매했던 상품정보를 유지(goolge 需要ConfirmPendingPurchase, whatever，we remain the pending product)*/
        public Product PendingProduct { get; protected set; }
        /**IapManager 目前是否 Pending*/
        public virtual bool IsPending { get { return PendingProduct != null; } }

        /**最後一個ShopProduct(查詢IAP結果用)*/
        public ShopProduct LastShopProduct { get; protected set; }
        /**最後一個Product(查詢IAP結果用)*/
        public Product LastProduct { get; protected set; }
        /**最後一個OrderId(查詢IAP結果用)*/
        public string LastOrderId { get; protected set; }
        /**最後一個購買對象FriendId(贈送會員用)*/
        public string LastFriendId { get; protected set; }

        /**IapAgent所屬的IapManager*/
        public IapManager Manager { get; set; }

        /**初始化IAB需求的StoreProduct，inCallback callback */
        public virtual void InitializePurchasing(List<ShopProduct> inProductList, Action<bool> inCallback = null) {
            InitializeCallback = inCallback;
            // When the store is already up it is not rebuilt; the callback gets true at once and
            // is cleared, since no OnInitialized call will follow.
            if (IsInitialized) {
                if (InitializeCallback != null) {
                    InitializeCallback(true);
                }
                InitializeCallback = null;

                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Every product is registered as Consumable under its IapProductId; a null or empty
            // list still starts Unity IAP, just with an empty catalog.
            if (inProductList != null && inProductList.Count > 0) {
                foreach (var product in inProductList) {
                    builder.AddProduct(product.IapProductId, ProductType.Consumable);
                }
            }

            // Asynchronous: Unity IAP answers on this listener through OnInitialized or
            // OnInitializeFailed, which run the stored InitializeCallback.
            UnityPurchasing.Initialize(this, builder);
        }

        /**GoogleIAB 是否已經初始 */
        public virtual bool IsInitialized { get { return (StoreController != null && StoreExtensionProvider != null); } }

        /**
     * 購買訂單流程
     * 
     * 1.Request OrderId (RequestIapOrderId, 回送onReceiveIapOrderIdResponse)
     * 2.Action IAB (Calling to ProcessPurchase)
     * 
     * Step1~2 If successful then have receipt, otherwise don't have receipt. 
     * 
     * 3.IAP Verify (回送onReceiveIapVerifyResponse)
     */
        public virtual void BuyProduct(ShopProduct inProduct, string inFriendId, Action<bool> inCallback = null) {
            // The purchase state is recorded before any check so later callbacks and the Log
            // methods see this purchase's shop product and friend id, and the retry count is reset
            // so each purchase gets its own verify retries.
            PurchaseCallback = inCallback;
            LastShopProduct = inProduct;
            LastFriendId = inFriendId;
            IapVerifyRetryCount = 0;

            if (inProduct == null) {
                Debug.Log("BaseIapAgent.BuyProduct,but ShopProduct is null");
                if (PurchaseCallback != null) {
                    PurchaseCallback(false);
                }
                PurchaseCallback = null;

                return;
            }

            if (IsInitialized) {
                // A product still waiting for ConfirmPendingPurchase blocks new purchases until
                // DoIapVerify releases it.
                if (IsPending) {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("IAP_PENDING"), null);
                    if (PurchaseCallback != null) {
                        PurchaseCallback(false);
                    }
                    PurchaseCallback = null;

                    return;
                }

                // Looks the product up in the store catalog built in InitializePurchasing; an id
                // that was not registered yields null and ends in the failure branch below.
                Product product = StoreController.products.WithID(inProduct.IapProductId);
                LastProduct = product;

                if (product != null && product.availableToPurchase == true) {

                    ManagerConnect.Iap.RequestIapOrderId(Platform, inProduct, (inResult, inResponse) => {

                        // A failed request or can_buy of 0 ends the purchase; can_buy 0 picks the
                        // not-available message, any other failure the order-id message.
                        if (inResult == false || inResponse.can_buy == 0) {
                            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                                        LocalizeManager.Instance.GetMessage(inResponse.can_buy == 0 ? "IAP_PRODUCT_NOT_AVAILABLE" : "IAP_MOL_ORDERID_FAILE"), null);

                            LastOrderId = string.Empty;
                            if (PurchaseCallback != null) {
                                PurchaseCallback(false);
                            }
                            PurchaseCallback = null;

                            return;
                        }

                        LastOrderId = inResponse.id;
                        Debug.Log(String.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // The server order id goes in as the developer payload; the outcome
                        // arrives later through ProcessPurchase or OnPurchaseFailed, not here.
                        StoreController.InitiatePurchase(product, inResponse.id); //我們用自己產的OrderId

                        GoogleAnalyticsSingleton.Instance.LogEvent(
                            eTrackerEvent.Iap.ToString(),
                            Platform + ":" + eIapAction.IapBuy,
                            inProduct.IapProductId, 0);
                    });
                }
                else {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    if (PurchaseCallback != null) {
                        PurchaseCallback(false);
                    }
                    PurchaseCallback = null;
                }
            }
            else {
                // Without a store controller no purchase can start, so the caller is told false at
                // once.
                if (PurchaseCallback != null) {
                    PurchaseCallback(false);
                }
                PurchaseCallback = null;
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        /**Do Iap Google IAB Verify
     * @inReceiptData IAP結果資訊
     */
        protected void DoIapVerify(ReceiptData inReceiptData) {
            // Sends the parsed receipt to the server. All later handling, including confirming the
            // store purchase and releasing PurchaseCallback, runs inside this reply callback.
            ManagerConnect.Iap.RequestIapVerify(Platform, inReceiptData, (inResult, inResponse) => {

                // Example: a first 2022 reply at count 0 retries with count 1, a second retries
                // with count 2, and a third goes on to the handling below.
                if (inResponse.Error.Code == 2022 /*C_ENUM_ErrorCode.INVALID_RECEIPT*/ && IapVerifyRetryCount < IapVerifyMaxRetryCount) {
                    ++IapVerifyRetryCount;
                    DoIapVerify(inReceiptData);
                    return;
                }
                //不論IAP Verify成功或失敗都必須Call to ConfirmPendingPurchase
                //強制丟掉Product Cache(Google・Apple目前，PendingProduct);防止重複購買
                //因為Google會cache已購買的訂單不會再request驗證結果，所以會拿到舊地訂單(會發生不同訂單但是transationId相同的現象)
                StoreController.ConfirmPendingPurchase(PendingProduct);
                // Confirm must come first because it reads PendingProduct; clearing it then lifts
                // the IsPending block for the next BuyProduct.
                PendingProduct = null;
                if (inResult == true) {
                    // The monthly-membership message shows only for a reply not flagged old, with
                    // a vip id other than 0 and no friend id; the vip expiry time is formatted
                    // into the localized text.
                    if (!inResponse.old && inResponse.vip != null && inResponse.vip.id != 0 && string.IsNullOrEmpty(inResponse.friend_id)) {
                        string message = string.Format(LocalizeManager.Instance.GetMessage("IAP_MONTHLY_PURCHASE_SUCCESS"),
                            inResponse.vip.GetExpiredTime().ToString("yyyy/MM/dd HH:mm:ss"));

                        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, message, null);
                    }

                    // Gift purchases name the friend from saved player data and fall back to the
                    // raw friend id when no saved friend matches.
                    if (!inResponse.old && !string.IsNullOrEmpty(inResponse.friend_id)) {
                        FriendInfoData friendData = ManagerSave.Player.GetFriend(inResponse.friend_id);
                        string message = string.Format(LocalizeManager.Instance.GetMessage("SendGiftSuccessMessage"),
                            friendData == null ? inResponse.friend_id : friendData.PlayerName);

                        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, message, null);
                    }
                    // Success analytics are logged only for replies not flagged old, while the
                    // shop panel below is notified for any successful reply.
                    if (!inResponse.old) {
                        LogSuccess();
                    }

                    ShopPanel shopPanel = CanvasControl.Instance.FindPanel<ShopPanel>();
                    if (shopPanel != null) {
                        shopPanel.OnIapBuySuccess(LastShopProduct, inResponse);
                    }
                }
                else {
                    // On a verify failure only the invalid-receipt code shows a message, pointing
                    // the player to customer service.
                    LogFailed(inResponse.Error.Code);
                    if (inResponse.Error.Code == 2022 /*C_ENUM_ErrorCode.INVALID_RECEIPT*/) {
                        var message = LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR") + "\n"; ;
                        message += "Please contact customer service\n";
                        message += "請聯絡客服\n"; ;
                        message += LocalizeManager.Instance.GetMessage("TermsOfServicePanel_CustomerService");
                        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning, message, null);
                    }
                }

                if (PurchaseCallback != null) {
                    // True here releases the UI lock whether verification passed or failed; the
                    // messages above carry the actual outcome.
                    PurchaseCallback(true);    //Release UI purchase lock
                }
                PurchaseCallback = null;
            });
        }

        /**記錄購買成功的Log後續implement於子物件內*/
        protected virtual void LogSuccess() { }
        /**記錄購買失敗的Log後續implement於子物件內*/
        protected virtual void LogFailed(int inErrorCode) { }


        /**獲取舊有購買道具，包含以前購買未認證(僅支援Apple平台)
     */
        public void RestorePurchases() {
            // Restoring needs the extension provider, so nothing happens before initialization.
            if (!IsInitialized) {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Only iPhone and macOS players restore; restored products come back through
            // ProcessPurchase like new purchases.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer) {
                Debug.Log("RestorePurchases started ...");

                //Fetch the Apple store-specific subsystem.
                var apple = StoreExtensionProvider.GetExtension<IAppleExtensions>();

                //Begin the asynchronous process of restoring purchases. Expect a confirmation response in
                //the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {

                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                });
            }
            else {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /**IAPAgent(implement call back of IStoreListener)*/
        public virtual void OnAgentInitialized(IStoreController inController, IExtensionProvider inExtensions) {
            Debug.Log("OnInitialized: PASS");
            // Setting both fields is what makes IsInitialized true.
            StoreController = inController;
            StoreExtensionProvider = inExtensions;
            if (InitializeCallback != null) {
                InitializeCallback(true);
            }
        }

        /**IAPAgent(implement call back of IStoreListener)*/
        public virtual void OnAgentInitializeFailed(InitializationFailureReason inFailureReason) {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + inFailureReason);
            if (InitializeCallback != null) {
                InitializeCallback(false);
            }
        }

        /**IAWAgent(implement call back of IStoreListener)*/
        public virtual void OnAgentPurchaseFailed(Product inProduct, PurchaseFailureReason inFailureReason) {
            // A store-side failure before any receipt exists ends the purchase here, so no
            // verification or ConfirmPendingPurchase is involved.
            Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", inProduct.definition.storeSpecificId, inFailureReason));

            GoogleAnalyticsSingleton.Instance.LogEvent(
                eTrackerEvent.Iap.ToString(),
                Platform + ":" + eIapAction.IapBuyStoreFailed + ":" + inFailureReason,
                LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 0);

            if (PurchaseCallback != null) {
                PurchaseCallback(false);    //Release UI purchase lock
            }
            PurchaseCallback = null;

        }

        /**IAWAgent(implement call back of IStoreListener)*/
        public virtual PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs) {
            // The default returns Complete, so Unity IAP finishes the transaction at once and no
            // server verification runs; store-specific agents override this.
            return PurchaseProcessingResult.Complete;
        }

        /**IAB Sdk Interface(implement call back of IStoreListener)*/
        /**
     *  Called when Unity IAP has finished initialization.
     */
        public void OnInitialized(IStoreController inController, IExtensionProvider inExtensions) {
            // The IStoreListener methods are not virtual; subclasses change behavior through the
            // OnAgent* hooks they forward to.
            OnAgentInitialized(inController, inExtensions);
        }

        /**
     *  Called when Unity IAP encounters an initialization error which may not be recoverable.
     *
     * @param error The initialization error code.
     */
        public void OnInitializeFailed(InitializationFailureReason inFailureReason) {
            OnAgentInitializeFailed(inFailureReason);
        }

        /**
     *  Called when a purchase fails.
     */
        public void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inFailureReason) {
            OnAgentPurchaseFailed(inProduct, inFailureReason);
        }

        /**
     *  Called when Unity IAP has parsed a valid 
     *  receipt for the specified product
     */
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs) {
            // PendingProduct is stored before the hook runs so DoIapVerify can confirm it later
            // and IsPending blocks further buys meanwhile.
            PendingProduct = inArgs.purchasedProduct;
            return OnAgentProcessPurchase(inArgs);
        }

        /**IAP結果剖析(for UASDK)Default null, MolIapAgent d Implement*/
        public virtual void OnUASdkPurchaseResult(string inJsonResult) {
        }

    }
}
