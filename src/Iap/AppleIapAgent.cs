/*
 * Finishes an Apple store purchase by reading Unity IAP's receipt wrapper, pairing its Payload
 * with the last friend id in a ReceiptData, and passing it to DoIapVerify from the base agent. If
 * the receipt cannot be parsed, it shows a notice, logs the exception, and invokes and clears
 * PurchaseCallback. Both paths return Complete to Unity IAP. LogSuccess and LogFailed report the
 * verification outcome to Google Analytics using the last product's store metadata and shop data,
 * with fallbacks when either is missing.
 */
using System;

using Iap;

using UnityEngine;
using UnityEngine.Purchasing;

namespace Iap
{
    public class AppleIapAgent : BaseIapAgent
    {
        public AppleIapAgent() 
            : base()
        {
            // Platform is part of every analytics label built here, so for this agent those labels
            // begin with "Apple:".
            this.Platform = EIapPlatform.Apple;
        }

        public override PurchaseProcessingResult OnAgentProcessPurchase(PurchaseEventArgs inArgs)
        {
            Debug.Log("AppleIapAgent OnAgentProcessPurchase");

            // 苹果应该只伺候一笔交易
            try
            {
                // Only Payload from Unity's wrapper JSON is forwarded to the server as the
                // receipt. A malformed receipt string makes JsonUtility throw, which lands in the
                // catch below.
                UnityRecipt unityRecipt = JsonUtility.FromJson<UnityRecipt>(inArgs.purchasedProduct.receipt);

                var receiptData = new ReceiptData()
                {
                    receipt = unityRecipt.Payload,
                    friend_id = this.LastFriendId
                };

                // The label is empty when no shop product was recorded; the event value is 1.
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreSuccess.ToString(), LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                DoIapVerify(receiptData);
            }
            catch (Exception ex)
            {
                UGui.MessageBox.ShowMessage(
                    UGui.MessageBox.E_MessageBoxTitle.Notice,
                    LocalizeManager.Instance.GetMessage("IAP_RECEIPT_ERROR"),
                    null);

                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyStoreException.ToString(), LastShopProduct == null ? string.Empty : LastShopProduct.IapProductId, 1);
                // The pending callback runs once and is then cleared, so a later purchase cannot
                // reuse it.
                if (PurchaseCallback != null) PurchaseCallback(true);
                PurchaseCallback = null;
                // A fixed text stands in for the message when no exception object is available.
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogException(ex != null ? ex.Message : "IapApple", false);
                // 無法解析結果解除購買鎖定
                return PurchaseProcessingResult.Complete;
            }

            // 回傳先解除Stroe StoreNotification機制等待Callback ResultResponse執行
            return PurchaseProcessingResult.Complete;
        }

        protected override void LogSuccess()
        {
            // The item hit uses the placeholders "None", "No Name", "No Id" and a price of 0 for
            // any missing product data, so a hit is still sent when those fields are null.
            var itemBuilder = new ItemHitBuilder()
                .SetCategory("Apple IAP")
                .SetCurrencyCode(this.LastProduct != null ? this.LastProduct.metadata.isoCurrencyCode : "None")
                .SetName(this.LastShopProduct != null ? this.LastShopProduct.LocalizeName.Msg0 : "No Name")
                .SetPrice(this.LastProduct != null ? (double)this.LastProduct.metadata.localizedPrice : 0)
                .SetQuantity(1)
                .SetSKU(this.LastShopProduct != null ? this.LastShopProduct.IapProductId : "No Id")
                .SetTransactionID(this.LastOrderId);

            // 将交易项目记录
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogItem(itemBuilder);

            // Revenue equals the single item's localized price, since the quantity is 1 and tax
            // and shipping are 0; both hits share LastOrderId as the transaction id.
            var transactionBuilder = new TransactionHitBuilder()
                .SetTransactionID(this.LastOrderId)
                .SetAffiliation("Apple IAP").SetRevenue(this.LastProduct != null ? (double)this.LastProduct.metadata.localizedPrice : 0)
                .SetTax(0)
                .SetShipping(0)
                .SetCurrencyCode(this.LastProduct != null ? this.LastProduct.metadata.isoCurrencyCode : "None");

            // 將交易資訊記錄
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogTransaction(transactionBuilder);

            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyVerifySuccess.ToString(), LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }

        protected override void LogFailed(int inErrorCode)
        {
            // The error code is appended to the action, so error code 3 produces the action
            // "Apple:IapBuyVerifyFailed:3".
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Iap.ToString(), Platform.ToString() + ":" + eIapAction.IapBuyVerifyFailed + ":" + inErrorCode, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }
    }
}
