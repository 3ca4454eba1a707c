/*
 * Handles Google Play purchases made through Unity IAP. The base class runs the order-id request
 * and the store purchase. This class unpacks the Google receipt from Unity's JSON, sends it to
 * DoIapVerify, and returns Pending so the purchase is confirmed with the store only after the
 * server answers. LogSuccess and LogFailed report the verify outcome to Google Analytics, taking
 * price and currency from the store product's metadata.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UGui;
using Obrivel;

namespace Iap {
    public class GoogleIapAgent : BaseIapAgent {
        public GoogleIapAgent() {
            Platform = EIapPlatform.Google;
        }

        public override PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs) {
            try {
                GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyStoreSuccess, LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                // Unity's receipt wraps the Google payload, whose json field holds the product id,
                // package name and purchase token; signature sits beside it.
                UnityRecipt uReceipt = JsonUtility.FromJson<UnityRecipt>(inArgs.purchasedProduct.receipt);
                GooglePayload gPayload = JsonUtility.FromJson<GooglePayload>(uReceipt.Payload);
                GoogleReceipt gReceipt = JsonUtility.FromJson<GoogleReceipt>(gPayload.json);

                // The purchase token goes to the server as receipt, along with the signature used
                // to check it.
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
                // A parse failure skips verification, shows the receipt error and releases the UI
                // lock with true.
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR"), null);
                GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyStoreException, LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                if (PurchaseCallback != null) {
                    PurchaseCallback(true);    //Release UI purchase lock
                }
                PurchaseCallback = null;

                GoogleAnalyticsSingleton.Instance.LogException(ex == null ? "IapGoogle" : ex.Message, false);
                return PurchaseProcessingResult.Pending;
            }
            // Pending leaves the store transaction open until DoIapVerify confirms it, whatever
            // the server answers.
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// LastProduct is the store product found in BuyProduct, so price and ISO currency are the
        /// store's localized values.
        /// </summary>
        protected override void LogSuccess() {
            //ADD item to analyze
            var x = new ItemHitBuilder();
            x.SetCategory("Google IAB");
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
            y.SetAffiliation("Google IAB");
            y.SetRevenue(LastProduct != null ? (double)LastProduct.metadata.localizedPrice : 0);
            y.SetTax(0);
            y.SetShipping(0);
            y.SetCurrencyCode(LastProduct != null ? LastProduct.metadata.isoCurrencyCode : "None");
            GoogleAnalyticsSingleton.Instance.LogTransaction(y);

            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyVerifySuccess, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }

        protected override void LogFailed(int inErrorCode) {
            // The verify error code is appended to the event action to tell failure kinds apart.
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform + ":" + eIapAction.IapBuyVerifyFailed + ":" + inErrorCode, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
    }
}
