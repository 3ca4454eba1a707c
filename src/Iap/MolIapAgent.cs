/*
 * Runs purchases through a native Android SDK reached through AndroidJavaClass instead of Unity
 * IAP, and defines MOLPurchaseResult, the shape of the SDK's JSON result. InitializePurchasing
 * sends settings to the SDK. BuyProduct gets an order id from the server and passes it to the SDK
 * as reference id with the amount. The result JSON is handed to OnUASdkPurchaseResult, which logs
 * analytics and tells the caller the real payment outcome. A _pending flag stands in for the base
 * PendingProduct check: it is set when a buy starts and cleared on order-id failure or when a
 * result arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UGui;
using Obrivel;

namespace Iap {
    /// <summary>
    /// JsonUtility fills the public fields by name, so they must match the SDK's JSON keys; any
    /// result other than Result_Success counts as a failed payment.
    /// </summary>
    public class MOLPurchaseResult {
        public const string Result_Success = "A10000";
        public const string Result_TimeOut = "A10001";  //支付超时
        public const string Result_User_CancelPayment = "A10002"; //用户取消支付
        public const string Result_NetWork_Fail = "A10004"; //网络超时
        public const string Result_InComplete = "A10005"; //未支付完成
        public const string Result_Payment_Expired = "A10006"; ////支付超时, 支付已失效（现有短信支付有使用）
        public const string Result_Proceed_Fail = "A10007";
        public const string Result_UnSupport = "A10019"; //参数不支持
        public const string Result_SDK_Error = "A10020"; ////SDK错误, 包括应用程序代码或签名无效。请检查我们的凭证
        public const string Result_CurrencyCode_Invalid = "40003"; //非法的货币代码
        public const string Result_Duplicate_ReferenceId = "40004"; //交易订单号重复
        public const string Result_InsufficientBalance_Invalid = "40008"; //钱包余额不足
        public const string Result_ApplicationCode_Invalid = "40101"; //错误的Reference Id
        public const string Result_Signature_Invalid = "40103";   //无效的参数或无效的签名
        public const string Result_NotTransact_Wallet_Invalid = "40106"; //无效的交易
        public const string Result_Transaction_expired = "40107"; //交易状态为过期
        public const string Result_Invalid_CarrierCode = "40010"; //非法的运营商
        public const string Result_Invalid_AmountOrCurrencyCode = "40011"; //缺失货币代码或金额
        public const string Result_BlackList_TelNo = "40109"; //黑名单手机 
        public const string Result_WrongFormat_TelNo = "40012"; //錯誤的號碼格式
        public const string Result_Exceed_Accept_Amount = "40013"; //超過平台規定支付金額
        public const string Result_Below_Accept_Amount = "40014"; //低於平台規定支付金額
        public const string Result_Exception_Error = "500"; //系统异常
        public const string Result_Permission_Denied = "501"; //拒绝访问

        public const string MOL_MESSAGE_KEY = "MOL_RESULT_{0}";
        public string customerId;                                                               //必要栏位	顾客Id字符串, 可传入登入用的账户或是游戏的角色名称
        public string result;                                                                   //必要栏位	交易结果 (如果不是A10000, 一律判定为购买失败)
        public string resultInfo;                                                               //        额外信息
        public string referenceId;                                                              //必要栏位	自定義訂單號碼
        public string paymentId;                                                                //        mCent的訂單號碼 (已支付完成的時候, 會回傳此欄位)
        public string paymentStatusDate;                                                //		  	        MOL端支付的時間 (已支付完成的時候, 會回傳此欄位)
        public string currencyCode;                                                             //必要栏位	幣別代碼 (RMB：人名幣. MYR：令吉. SGD：新加坡幣)
        public string amount;                                                                   //選填,可移除	交易金额（与上面的currency保持一致, 但不包括任何符号。如果使用JPY则不要使用小数部分）
        public string virtualCurrencyAmount;                                    //選填,欄位取得方式 - 到【遊戲端】設定

        /**判斷是否付款成功*/
        public bool PaySuccess {
            // Exact string comparison; a missing result is false.
            get { return result == Result_Success; }
        }
        /**讀取USDK回應，輸出多語系KEY**/
        public string ResultMessageKey {
            // Example: result A10002 gives the localization key MOL_RESULT_A10002.
            get { return string.Format(MOL_MESSAGE_KEY, result); }
        }

        public MOLPurchaseResult() {
        }

        public override string ToString() {
            // Multi-line dump used for the debug log of each result.
            return "CustomerId:" + customerId + "\n" +
                "Result:" + result + "\n" +
                "ResultInfo:" + resultInfo + "\n" +
                "ReferenceId:" + referenceId + "\n" +
                "PaymentId:" + paymentId + "\n" +
                "PaymentStatusDate:" + paymentStatusDate + "\n" +
                "CurrencyCode:" + currencyCode + "\n" +
                "Amount:" + amount + "\n" +
                "VirtualCurrencyAmount:" + virtualCurrencyAmount;
        }
    }

    /**Mol sdk api*/
    public class MolIapAgent : BaseIapAgent {
        /**是否支付進行中，Mol規定不要重複支付*/
        bool _pending;
        /**Mol sdk API AndroidJavaClass */
        AndroidJavaClass _sdkJc;

        public MolIapAgent() {
            Platform = EIapPlatform.Mol;
            _pending = false;

        }

        /**override BaseIapAgents.IsPending */
        public override bool IsPending {
            get {
                // Reports the SDK-level flag rather than PendingProduct, since no Unity IAP
                // product is ever held here.
                return _pending;
            }
        }
        /**override BaseIapAgents.IsInitialized */
        public override bool IsInitialized {
            get {
                // Always true, so base initialization checks never block this agent.
                return true;
            }
        }

        public override void InitializePurchasing(List<ShopProduct> inProductList, Action<bool> inCallback = null) {
            // _sdkJc is assigned only here; BuyProduct, PayWithOutAmount and Query call through
            // it, so this must run first.
            _sdkJc = new AndroidJavaClass("com.uainter.main.UAMain");

            JSONObject json = new JSONObject();
            json.AddField("channel", IapSetting.Instance.MolChannel.ToString());
            // debugmode is the string "1" in sandbox mode and "0" otherwise.
            json.AddField("debugmode", IapSetting.Instance.MolSandboxMode ? "1" : "0");
            json.AddField("appcode", IapSetting.Instance.MolApplicationCode);
            json.AddField("secretkey", IapSetting.Instance.MolSecretKey);

            _sdkJc.CallStatic("uaInit", json.ToString());

            // Success is reported right after uaInit is called, without waiting for any answer
            // from the SDK.
            if (inCallback != null) {
                inCallback.Invoke(true);
            }

        }


        public override void BuyProduct(ShopProduct inProduct, System.String inFriendId, Action<bool> inCallback = null) {
            LastShopProduct = inProduct;
            LastProduct = null;
            PurchaseCallback = inCallback;
            LastFriendId = inFriendId;

            // A second buy while one is running is refused and its callback told false.
            if (_pending) {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                    LocalizeManager.Instance.GetMessage("IAP_PENDING"), null);
                if (PurchaseCallback != null) {
                    PurchaseCallback(false);
                }
                PurchaseCallback = null;
                return;
            }

            // Set before the asynchronous order request so a second tap during that request is
            // also refused.
            _pending = true;

            ManagerConnect.Iap.RequestIapOrderId(Platform, inProduct, (inResult, inResponse) => {
                // On order-id failure the flag is cleared here, because no SDK result will follow.
                if (inResult == false) {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                        LocalizeManager.Instance.GetMessage("IAP_MOL_ORDERID_FAILE"), null);

                    _pending = false;
                    LastOrderId = string.Empty;
                    if (PurchaseCallback != null) {
                        PurchaseCallback(false);
                    }
                    PurchaseCallback = null;

                    return;
                }

                LastOrderId = inResponse.id;

                Debug.Log("MOL OrderId:" + LastOrderId);
                JSONObject json = new JSONObject();
                json.AddField("referenceId", inResponse.id);
                json.AddField("customerId", ManagerMain.GameMain.PlayerID);


                // The amount is IapProductId parsed as an integer: "30" sends 30, while a
                // non-numeric id leaves intAmount at 0. The currency is fixed to MYR.
                if (inProduct != null) {
                    int intAmount;
                    int.TryParse(inProduct.IapProductId, out intAmount);
                    json.AddField("amount", intAmount);
                    json.AddField("currencyCode", "MYR");
                    json.AddField("description", inProduct.Name + " (ReferenceId:" + inResponse.id + ")");
                    GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), MolPlatform + ":" + eIapAction.IapBuy, inProduct.IapProductId, 0);
                }
                else {
                    // Without a shop product no amount is sent and the analytics label is
                    // "MOLPoints Card".
                    json.AddField("description", "(ReferenceId:" + inResponse.id + ")");
                    GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), MolPlatform + ":" + eIapAction.IapBuy, "MOLPoints Card", 0);
                }

                // The payment result does not return here; it arrives later as JSON in
                // OnUASdkPurchaseResult.
                _sdkJc.CallStatic("uaPay", json.ToString());
            });
        }

        public void PayWithOutAmount(System.String inReferenceId) {
            // Sends the reference and customer ids with a fixed virtual currency name and rate
            // instead of an amount, as single-quoted JSON built by concatenation.
            string json = "{'referenceId':'" + inReferenceId + "'," +
                "'customerId':'" + ManagerMain.GameMain.PlayerID + "'," +
                "'virtualCurrencyName':'Diamond','virtualCurrencyRate':300f}";
            _sdkJc.CallStatic("uaPay", json);
        }

        /**Mol Order status query */
        public void Query(System.String inReferenceId) {
            // Asks the SDK for the status of an order by its reference id.
            string json = "{'referenceId':'" + inReferenceId + "'}";
            _sdkJc.CallStatic("uaQuery", json);
        }

        public override void OnUASdkPurchaseResult(string inJsonResult) {
            // A null parse result counts as failure, and LogFailed then logs an empty result code.
            var result = JsonUtility.FromJson<MOLPurchaseResult>(inJsonResult);
            Debug.Log("Mol Reuslt:" + (result == null ? "NULL" : result.ToString()));
            if (result != null && result.PaySuccess) {
                LogSuccess();
            }
            else {
                LogFailed(result);
            }

            if (PurchaseCallback != null) {
                // Unlike the base verify path, which always passes true, the callback here gets
                // the real payment outcome.
                PurchaseCallback(result != null && result.PaySuccess);    //Release UI purchase lock
            }
            PurchaseCallback = null;
            // Cleared last, after the callback, so the next buy can start.
            _pending = false;
        }

        /// <summary>
        /// A purchase with no shop product is labelled as a card payment in analytics.
        /// </summary>
        protected string MolPlatform { get { return LastShopProduct == null ? "MOL CARD" : "MOL"; } }


        protected override void LogSuccess() {
            //ADD item to analyze
            ItemHitBuilder x;
            
            // A card payment has no product, so the item hit carries zero price and quantity and
            // no transaction hit is sent.
            if(LastShopProduct == null) {
                x = new ItemHitBuilder();
                x.SetCategory(MolPlatform);
                x.SetCurrencyCode(string.Empty);
                x.SetName("MOL CARD");
                x.SetPrice(0);
                x.SetQuantity(0);
                x.SetSKU(string.Empty);
                x.SetTransactionID(LastOrderId);
            }
            else {
                // With a product the hits use the shop product's own Price, Amount and Id with MYR
                // as currency.
                x = new ItemHitBuilder();
                x.SetCategory(MolPlatform);
                x.SetCurrencyCode("MYR");
                x.SetName(LastShopProduct.LocalizeName.Msg0);
                x.SetPrice((double)LastShopProduct.Price);
                x.SetQuantity(LastShopProduct.Amount);
                x.SetSKU((LastShopProduct.Id.ToString()));
                x.SetTransactionID(LastOrderId);

                //ADD transaction to analyze
                var y = new TransactionHitBuilder();
                y.SetTransactionID(LastOrderId);
                y.SetAffiliation("MOL");
                y.SetRevenue((double)LastShopProduct.Price);
                y.SetTax(0);
                y.SetShipping(0);
                y.SetCurrencyCode("MYR");
                GoogleAnalyticsSingleton.Instance.LogTransaction(y);
            }
            
            GoogleAnalyticsSingleton.Instance.LogItem(x);
            // Logged as a store success, since this agent has no server verify step.
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(), MolPlatform + ":" + eIapAction.IapBuyStoreSuccess, LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }

        /// <summary>
        /// An overload taking the SDK result, not an override of LogFailed(int).
        /// </summary>
        protected void LogFailed(MOLPurchaseResult inResult) {
            GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Iap.ToString(),
                MolPlatform + ":" + eIapAction.IapBuyStoreFailed + ":" + (inResult != null ? inResult.result : string.Empty),
                LastShopProduct != null ? LastShopProduct.IapProductId : string.Empty, 0);
        }


        //////////////////////////////////////////////////////////////////////////////////////////
        //UASDK 生命周期API = > 此三個API為監測SDK的生命週期循環，開發者可而依照開發需求調用sdk來加強交易安全性 //
        //////////////////////////////////////////////////////////////////////////////////////////

        void OnApplicationPause(bool isPause) {
            //應用程式與背景切換
            if (isPause) {
                // Each lifecycle hook sends a fixed status string to uaLifeCycle and does nothing
                // before InitializePurchasing has created _sdkJc.
                string uaLifeCycleStatus = "{'status':'3'}";
                if (_sdkJc != null) {
                    _sdkJc.CallStatic("uaLifeCycle", uaLifeCycleStatus);
                }
            }
        }

        void OnApplicationFocus(bool isFocus) {
            if (isFocus) {
                if (_sdkJc != null) {
                    // On focus two statuses are sent, 1 then 2, in that order.
                    string uaLifeCycleStatus = "{'status':'1'}";
                    _sdkJc.CallStatic("uaLifeCycle", uaLifeCycleStatus);

                    uaLifeCycleStatus = "{'status':'2'}";
                    _sdkJc.CallStatic("uaLifeCycle", uaLifeCycleStatus);
                }
            }
        }

        void OnApplicationQuit() {
            // Sends status 5 on quit when the SDK class exists.
            string uaLifeCycleStatus = "{'status':'5'}";
            if (_sdkJc != null) {
                _sdkJc.CallStatic("uaLifeCycle", uaLifeCycleStatus);
            }
        }

    }
}
