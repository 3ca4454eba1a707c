/*
 * Handles purchases whose payment runs through the framework Store call while keeping the
 * Google-style receipt verification for Unity IAP store events. BuyProduct records the purchase
 * state and passes the framework's success flag straight to the caller's callback. It skips the
 * base order-id request, the initialization and pending checks, and the store lookup.
 * InitializePurchasing sets up no store and only reports success. If ProcessPurchase is reached,
 * the receipt is unpacked and verified through DoIapVerify as in GoogleIapAgent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Obrivel;
using UGui;

namespace Iap {
    /// <summary>
    /// Agent whose payment runs through the Obrivel framework Store call rather than Unity IAP.
    /// </summary>
    public class GDIapAgent : BaseIapAgent {
        public GDIapAgent() {
            Platform = EIapPlatform.GDTW;
        }

        public override void InitializePurchasing(List<ShopProduct> inProductList, Action<bool> inCallback = null) {
            //不需要建立初始
            if (inCallback != null) {
                inCallback(true);
            }
        }

        public override void BuyProduct(ShopProduct inProduct, System.String inFriendId, Action<bool> inCallback = null) {
            // LastProduct is cleared because no store Product is looked up, so LogSuccess falls
            // back to "None" currency and a price of 0.
            LastShopProduct = inProduct;
            LastProduct = null;
            PurchaseCallback = inCallback;
            LastFriendId = inFriendId;

            // A null product returns without invoking or clearing inCallback.
            if (inProduct == null) {
                return;
            }

            //遊戲寶石購值
            Util.FrameworkManager.GetFramework<ZalviMex.ZalvaLiaFramework>().
                Store((isSuccess, msg) => {
                    // The framework's success flag is forwarded unchanged, and the callback is
                    // cleared so it fires once.
                    if (PurchaseCallback != null) {
                        PurchaseCallback(isSuccess);
                    }
                    PurchaseCallback = null;
                });

            int intProductId = -1;
            Int32.TryParse(inProduct.IapProductId, out intProductId);

            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), "GD:" + eIapAction.IapBuy, inProduct.IapProductId, 0);
        }


        public override PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs) {
            // The receipt is three nested JSON layers: the Unity receipt, its Payload, and the
            // payload's json field with product id, package name and purchase token.
            try {
                GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyStoreSuccess, LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                UnityRecipt uReceipt = JsonUtility.FromJson<UnityRecipt>(inArgs.purchasedProduct.receipt);
                GooglePayload gPayload = JsonUtility.FromJson<GooglePayload>(uReceipt.Payload);
                GoogleReceipt gReceipt = JsonUtility.FromJson<GoogleReceipt>(gPayload.json);

                // friend_id comes from LastFriendId so the server can credit a gift purchase to
                // that friend.
                ReceiptData receiptData = new ReceiptData {
                    productId = gReceipt.productId,
                    packageName = gReceipt.packageName,
                    signature = gPayload.signature,
                    receipt = gReceipt.purchaseToken,
                    friend_id = LastFriendId
                };

                //Verify購買結果
                DoIapVerify(receiptData);

            }
            catch (Exception ex) {
                // Any parse error shows a receipt error and releases the UI lock with true; no
                // verification is sent for this receipt.
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR"), null);
                GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyStoreException, LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                if (PurchaseCallback != null) {
                    PurchaseCallback(true);    //Release UI purchase lock
                }
                PurchaseCallback = null;

                GoogleAnalyticsSingleton.Instance.LogException(ex == null ? "IapGD" : ex.Message, false);
                return PurchaseProcessingResult.Pending;
            }
            // Pending keeps the transaction open in Unity IAP until DoIapVerify calls
            // ConfirmPendingPurchase.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Sends an item hit and a transaction hit, both keyed by LastOrderId, then a
        /// verify-success event.
        /// </summary>
        protected override void LogSuccess() {
            //ADD item to analyze
            var x = new ItemHitBuilder();
            x.SetCategory("GD IAB");
            x.SetCurrencyCode(LastProduct != null ? LastProduct.metadata.isoCurrencyCode : "None");
            x.SetName(LastShopProduct != null ? LastShopProduct.LocalizeName.Msg0 : "No Name");
            x.SetPrice(LastProduct != null ? (double)LastProduct.metadata.localizedPrice : 0);
            x.SetQuantity(1);
            x.SetSKU(LastShopProduct != null ? LastShopProduct.IapProductId : "No Id");
            x.SetTransactionID(LastOrderId);

            GoogleAnalyticsSingleton.Instance.LogItem(x);

            //ADD transaction to analyze
            var y = new TransactionHitBuilder();
            y.SetTransactionID(LastOrderId);
            y.SetAffiliation("GD IAB");
            y.SetRevenue(LastProduct != null ? (double)LastProduct.metadata.localizedPrice : 0);
            y.SetTax(0);
            y.SetShipping(0);
            y.SetCurrencyCode(LastProduct != null ? LastProduct.metadata.isoCurrencyCode : "None");

            GoogleAnalyticsSingleton.Instance.LogTransaction(y);
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyVerifySuccess, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }

        /// <summary>
        /// The error code is appended to the event action so each verify failure code can be
        /// counted.
        /// </summary>
        protected override void LogFailed(int inErrorCode) {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyVerifyFailed + ":" + inErrorCode, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
    }
}
