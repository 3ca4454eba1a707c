/*
 * Client calls for the IAP and VIP server endpoints, together with their request and response
 * types. Each Request method serializes a request object, posts it through the static baseConnect
 * with a waiting indicator, and handles the reply in a lambda. On a null response or a connection
 * error, the lambda calls back with false and whatever was parsed. On success, it first merges
 * results into ManagerSave.Player (VIP data, activity records, rewards) and refreshes panels, then
 * calls back with true. Init must run before any request because it sets the shared connection.
 * VipInfo keeps one VipData per id, merges server updates into it and answers receive and expiry
 * questions by comparing times.
 */
using System;
using System.Collections.Generic;

using Iap;

using UGui;

using UnityEngine;

using Util;

/// <summary>
/// iap内购连接
/// </summary>
public class ConnectIap : MonoBehaviour
{
    /// <summary>
    /// 與伺服器連接工具
    /// </summary>
    static baseConnect _serverConnect;

    /// <summary>
    /// 初始化建構
    /// </summary>
    public void Init()
    {
        // The field is static, so the most recent Init call sets the connection for all instances.
        // If the GameObject has no baseConnect component, the field becomes null.
        _serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// 取得内购列表
    /// POST /iapb/menu
    /// </summary>
    /// <param name="inPlatform"></param>
    /// <param name="inCallback"></param>
    public void RequestIapMenu(EIapPlatform inPlatform, Action<bool, ResponseIapMenu> inCallback)
    {
        // The platform enum is sent as its integer value.
        RequestIapMenu sendDate = new RequestIapMenu()
        {
            platform = (int)inPlatform
        };

        SimpleJson.JsonObject postData = JsonSerializer.s_JsonSerializer.SerializeToJson(sendDate);

        Action<bool, ResponseIapMenu> callback = inCallback;
        _serverConnect.JsonConnectNew("/iapb/menu", E_ConnectType.Post, postData, 
            (inError, inResultJson) =>
            {
                // The reply is parsed before the error check, so on failure the callback can still
                // receive a partly filled response object along with false.
                var responseIap = JsonUtility.FromJson<ResponseIapMenu>(inResultJson.ToString()); // 必须先这样转交，显示没有Error信息...
                if (responseIap == null || inError.IsError)
                {
                    if (callback != null) callback(false, responseIap);
                    return;
                }

                // The menu's VIP list is merged by id into the saved player data before the caller
                // sees the menu.
                if (responseIap.vip != null)
                {
                    ManagerSave.Player.VipInfo.Update(responseIap.vip);
                }

                if (callback != null) callback(true, responseIap);
            }, isShowWaiting: true);
    }

    /// <summary>
    /// IAP验证
    /// POST /iapb/verify
    /// </summary>
    /// <param name="inPlatform"></param>
    /// <param name="inReceipt"></param>
    /// <param name="inCallback"></param>
    public void RequestIapVerify(EIapPlatform inPlatform, ReceiptData inReceipt, 
        Action<bool, ResponseIapVerify> inCallback)
    {
        RequestIapVerify sendData = new RequestIapVerify()
        {
            platform = (int)inPlatform,
            receipt_data = inReceipt
        };

        SimpleJson.JsonObject postData = JsonSerializer.s_JsonSerializer.SerializeToJson(sendData);

        Action<bool, ResponseIapVerify> callback = inCallback;
        _serverConnect.JsonConnectNew("/iapb/verify", E_ConnectType.Post, postData,
            (inError, inResultJson) =>
            {
                // The connection error is attached to the response so a caller handling false can
                // inspect it; if parsing yields null, the caller gets null and no error object.
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponseIapVerify>(inResultJson);
                if (response != null) response.Error = inError;

                if (response == null || inError.IsError)
                {
                    if (callback != null) callback(false, response);
                    return;
                }

                //伺服器結果
                JSONObject resultJson = JsonHelper.JsonObjectToJSONObject(inResultJson);

                // 活動資料
                ManagerSave.Player.ActivityRecords.SetData(resultJson["activity_record"]);

                // Activity records are set before this point and the VIP entry is merged here,
                // both before any reward UI appears.
                if (response.vip != null)
                {
                    ManagerSave.Player.VipInfo.Update(response.vip);
                }

                if (response.reward != null)
                {
                    // The reward is applied to the player whether or not a panel is shown below.
                    ManagerSave.Player.UpdateReward(response.reward);

                    // The panel appears only when the reward has at least one entry and friend_id
                    // is empty. When friend_id is set, the reward is still applied but no panel is
                    // shown.
                    if (response.reward.info != null && response.reward.info.Count > 0 && string.IsNullOrEmpty(response.friend_id))
                    {
                        var panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                        // The callback given to Refresh shows the bonding-activation panel built
                        // from the same reward.
                        panel.Refresh(response.reward, () =>
                            {
                                var bondinInfos = ZalviMex.AlbumHelper.CreateBondingInfo(response.reward);
                                ZalviMex.AlbumHelper.ShowBondingActivePanel(bondinInfos, null);
                            });
                    }
                }

                // InspectPanel is refreshed only if it is currently found.
                var inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
                if (inspectPanel != null)
                {
                    inspectPanel.Refresh(false);
                }

                // The caller is notified only after the player data and UI updates above have run.
                if (callback != null) callback(true, response);
            }, isShowWaiting: true);
    }

    /// <summary>
    /// CASH 購入 ID 自動發行 API
    /// POST /iapb/orderid
    /// </summary>
    /// <param name="inPlatform"></param>
    /// <param name="inProduct"></param>
    /// <param name="inCallback"></param>
    public void RequestIapOrderId(EIapPlatform inPlatform, ShopProduct inProduct, Action<bool, ResponseIapOrderId> inCallback)
    {
        // The request sends the shop product's Id, not its store product id.
        RequestIapOrderId sendData = new RequestIapOrderId()
        {
            id = inProduct.Id,
            platform = (int)inPlatform
        };

        SimpleJson.JsonObject postData = JsonSerializer.s_JsonSerializer.SerializeToJson(sendData);

        Action<bool, ResponseIapOrderId> callback = inCallback;
        _serverConnect.JsonConnectNew("/iapb/orderid", E_ConnectType.Post, postData,
            (inError, inResultJson) =>
            {
                // This endpoint only passes the order data to the caller and changes no player
                // state.
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponseIapOrderId>(inResultJson);
                if (response == null || inError.IsError)
                {
                    if (callback != null) callback(false, response);
                    return;
                }

                if (callback != null) callback(true, response);
            }, isShowWaiting: true);
    }

    /// <summary>
    /// 領取月卡收益 API
    /// POST /vip/receiveReward
    /// </summary>
    /// <param name="inMonthlyId"></param>
    /// <param name="inCallback"></param>
    public void RequestMonthlyReceive(int inMonthlyId, Action<bool, ResponseMonthlyReceive> inCallback)
    {
        RequestMonthlyReceive sendData = new RequestMonthlyReceive()
        {
            id = inMonthlyId
        };

        SimpleJson.JsonObject postData = JsonSerializer.s_JsonSerializer.SerializeToJson(sendData);

        Action<bool, ResponseMonthlyReceive> callback = inCallback;
        _serverConnect.JsonConnectNew("/vip/receiveReward", E_ConnectType.Post, postData,
            (inError, inResultJson) =>
            {
                // Any reward handling and its panel are left to RewardPanelHelper, which skips
                // both when the reward is null or empty.
                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseMonthlyReceive>(inResultJson);
                if (response == null || inError.IsError)
                {
                    if (callback != null) callback(false, response);
                    return;
                }

                if (response.vip != null)
                {
                    ManagerSave.Player.VipInfo.Update(response.vip);
                }

                ZalviMex.RewardPanelHelper.UpdatePlayerAndShowPanel(response.reward);

                var inspectPanel = CanvasControl.Instance.FindPanel<InspectPanel>();
                if (inspectPanel != null)
                {
                    inspectPanel.Refresh(false);
                }

                if (callback != null) callback(true, response);
            }, isShowWaiting: true);
    }
    /// <summary>
    /// Posts the store product id string and platform to /iapb/behind. On success it merges the
    /// returned VIP entry and the activity records into the player data.
    /// </summary>
    public void RequestBehind(EIapPlatform inPlatform, string inProductId, Action<bool, ResponseBehind> inCallback)
    {
        RequestBehind sendData = new RequestBehind()
        {
            product_id = inProductId,
            platform = (int)inPlatform
        };

        SimpleJson.JsonObject postData = JsonSerializer.s_JsonSerializer.SerializeToJson(sendData);

        Action<bool, ResponseBehind> callback = inCallback;
        _serverConnect.JsonConnectNew("/iapb/behind", E_ConnectType.Post, postData,
            (inError, inResultJson) =>
            {
                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseBehind>(inResultJson);
                if (response == null || inError.IsError)
                {
                    if (callback != null) callback(false, response);
                    return;
                }

                if (response.vip != null)
                {
                    ManagerSave.Player.VipInfo.Update(response.vip);
                }
                // Unlike the verify reply, the converted JSON is checked for null before activity
                // records are read from it.
                JSONObject resultJson = JsonHelper.JsonObjectToJSONObject(inResultJson);
                if (resultJson != null)
                {
                    // 活動資料
                    ManagerSave.Player.ActivityRecords.SetData(resultJson["activity_record"]);
                }

                if (callback != null) callback(true, response);
            }, isShowWaiting : true);
    }
}

namespace Iap
{
    public class ProductData
    {
        /// <summary>
        /// 產品內購ID
        /// </summary>
        public string ProductId;
    }

    /// <summary>
    /// JsonUtility maps the receipt's keys by exact field name, so these names must match Unity
    /// IAP's receipt JSON.
    /// </summary>
    public class UnityRecipt
    {
        public string Store;

        public string TransactionID;

        public string Payload;
    }

    public class GooglePayload
    {
        public string json;

        public string signature;
    }

    /// <summary>
    /// Every field is kept as a string, including the purchase time and state.
    /// </summary>
    public class GoogleReceipt
    {
        public string packageName;
        public string productId;
        public string purchaseTime;
        public string purchaseState;
        public string purchaseToken;
    }

    /// <summary>
    /// SDK接收信息
    /// </summary>
    public class ReceiptData
    {
        /// <summary>内购ID</summary>
        public string productId;

        /// <summary>应用程序包名</summary>
        public string packageName;

        /// <summary>签名（Google）</summary>
        public string signature;

        /// <summary>购买成功回传</summary>
        /// <remarks>JSON格式（Google），回执（Apple）</remarks>
        public string receipt;

        /// <summary> 用于代付的玩家ID </summary>
        public string friend_id = string.Empty;
    }

    public class RequestIapMenu
    {
        public int platform;
    }

    public class ResponseIapMenu
    {
        public System.Collections.Generic.List<ShopProduct> menu;

        /// <summary>
        /// Per its comment, the value 1 marks the 1.5 times net price case.
        /// </summary>
        public int exchange; // 1:是否净价1.5倍

        public System.Collections.Generic.List<VipData> vip;
    }
    /// <summary>
    /// The Serializable attribute is needed for JsonUtility to fill the VipData entries of
    /// ResponseIapMenu.vip.
    /// </summary>
    [System.Serializable]
    public class VipData
    {
        public int id;

        /// <summary>到期時間(yyyy-MM-dd HH:mm:ss)</summary>
        public string expired;

        /// <summary>下一次領取時間(yyyy-MM-dd HH:mm:ss)</summary>
        public string next_receive;

        public void Update(VipData inData)
        {
            // Data for a different id is ignored. Otherwise both time strings are copied as they
            // are, even when null.
            if (inData.id != this.id) return;

            this.expired = inData.expired;
            this.next_receive = inData.next_receive;
        }

        /// <summary>
        /// 取得到期時間
        /// </summary>
        /// <returns></returns>
        public DateTime GetExpiredTime()
        {
            // The time strings are parsed each time they are read and are not cached.
            return DateTimeHelper.GetDateTime(this.expired);
        }

        /// <summary>
        /// 取得下一次領取時間
        /// </summary>
        /// <returns></returns>
        public DateTime GetNextReceiveTime()
        {
            return DateTimeHelper.GetDateTime(this.next_receive);
        }
    }

    public class VipInfo
    {
        public List<VipData> Datas = new List<VipData>();

        /// <summary>
        /// Replaces the whole list. A null input leaves it empty, and entries whose id reads as 0
        /// or below are dropped.
        /// </summary>
        public void SetDatas(JSONObject inJsonVip)
        {
            Datas.Clear();

            if (inJsonVip == null)
            {
                return;
            }

            for (int i = 0; i < inJsonVip.Count; i++)
            {
                var json = inJsonVip[i];
                var data = new VipData()
                {
                    id = json.GetIntValue(0, "id"),
                    expired = json.GetStrValue("expired"),
                    next_receive = json.GetStrValue("next_receive"),
                };

                if (data.id > 0) Datas.Add(data);
            }
        }

        public void Update(VipData inData)
        {
            // An id of 0 or below is never stored, which matches the filter in SetDatas.
            if (inData.id <= 0)
            {
                return;
            }

            // An existing entry with the same id is updated in place. Otherwise the given object
            // itself is appended, so later changes to that object show up in Datas.
            var updateData = Datas.Find(x => x.id == inData.id);
            if (updateData != null)
            {
                updateData.Update(inData);
            }
            else
            {
                Datas.Add(inData);
            }
        }

        /// <summary>
        /// Merges each element in turn by id; a null list changes nothing.
        /// </summary>
        public void Update(List<VipData> inData)
        {
            if (inData == null)
            {
                return;
            }

            for (int i = 0; i < inData.Count; i++)
            {
                var data = inData[i];
                Update(data);
            }
        }

        /// <summary>
        /// True if any entry is strictly past its next receive time and strictly before expiry. For
        /// example, with next_receive at 10:00 and expiry a month away, 10:01 gives true but
        /// exactly 10:00 gives false.
        /// </summary>
        public bool IsAllowReceive()
        {
            var nowTime = DateTimeHelper.DateTimeNow;
            for (int i = 0; i < Datas.Count; i++)
            {
                var vipData = Datas[i];
                var nexTime = vipData.GetNextReceiveTime();
                var endTime = vipData.GetExpiredTime();

                if (nowTime > nexTime && endTime > nowTime)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The entry is looked up by the product's MonthlyId; an id with no entry returns false.
        /// </summary>
        public bool IsAllowReceive(ShopProduct inProduct)
        {
            var vipData = Datas.Find(x => x.id == inProduct.MonthlyId);

            if (vipData == null)
            {
                return false;
            }

            var nowTime = DateTimeHelper.DateTimeNow;
            var nexTime = vipData.GetNextReceiveTime();
            var endTime = vipData.GetExpiredTime();

            return nowTime > nexTime && endTime > nowTime;
        }

        /// <summary>
        /// True while at least one entry has not yet expired, regardless of its receive time.
        /// </summary>
        public bool IsAnyMonthly()
        {
            for (int i = 0; i < Datas.Count; i++)
            {
                var vipData = Datas[i];
                var endTime = vipData.GetExpiredTime();

                if (endTime > DateTimeHelper.DateTimeNow)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// IAP验证
    /// POST /iapb/verify
    /// </summary>
    [System.Serializable]
    public class RequestIapVerify
    {
        /// <summary>
        /// Sent as an integer EIapPlatform value.
        /// </summary>
        public int platform;

        /// <summary>
        /// 收據資料
        /// </summary>
        public ReceiptData receipt_data;

        // 備用欄位
        public string friend_id = string.Empty;
    }
    [System.Serializable]
    public class ResponseIapVerify
    {
        // 必須加入因為JSON結果有包含
        /// <summary>
        /// 如果有值相反解析用的欄位代表是代付請解析成功
        /// </summary>
        public string friend_id;

        /// <summary>
        /// restult
        /// </summary>
        public ZalviMex.NetworkData.RewardData reward;

        public VipData vip;

        public bool old;

        /// <summary>
        /// After deserialization, ConnectIap overwrites this with the connection error.
        /// </summary>
        public ZalviMex.NetworkData.NetworkError Error;
    }
    /// <summary>
    /// CASH 購入 ID 自動發行 API
    /// </summary>
    public class RequestIapOrderId
    {
        public int id;

        public int platform;
    }
    public class ResponseIapOrderId
    {
        public string id;

        /// <summary>int,有設定?0:購入processing中 1:可購入状態</summary>
        public int can_buy;
    }

    /// <summary>
    /// 領取月卡收益 API
    /// </summary>
    public class RequestMonthlyReceive
    {
        public int id;
    }

    public class ResponseMonthlyReceive
    {
        public List<VipData> vip;

        public ZalviMex.NetworkData.RewardData reward;
    }

    public class RequestPresentToFriend
    {
        /// <summary>
        /// 玩家ID
        /// </summary>
        public string friend_id;

        /// <summary>
        /// 商品ID
        /// </summary>
        public int id;

        public int platform;
    }

    public class ResponsePresentToFriend
    {
        public ZalviMex.NetworkData.NetworkError Error;

        public int crystal;

        public int buy_crystal;
    }

    public class RequestBehind
    {
        public string product_id;

        public int platform;
    }

    public class ResponseBehind
    {
        public ZalviMex.NetworkData.NetworkError Error;

        /// <summary>
        /// A single entry, merged by id through VipInfo.Update.
        /// </summary>
        public VipData vip;
    }
}
