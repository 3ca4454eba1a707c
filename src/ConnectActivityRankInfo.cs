/*
 * Sends activity ranking and exchange requests through a baseConnect component and, on success,
 * writes the results into ManagerSave.Player before calling back. Init must run first: it takes
 * the baseConnect from the same GameObject and stores it in a static field that all three requests
 * use. The ranking call uses the JSONObject-based JsonConnect path. The two exchange calls
 * serialize typed request and response models through JsonConnectNew.
 */
using UnityEngine;

public class ConnectActivityRankInfo : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares the connection set by the most recent Init call.
    /// </summary>
    static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void GetActivityRankingTop(int EventID, int start, int size, System.Action<bool, bool> _callback)
    {
        JSONObject _object_data = new JSONObject();
        _object_data.AddField("id", EventID.ToString());
        _object_data.AddField("start", start);
        _object_data.AddField("size", size);
        serverConnect.JsonConnect(E_ConnectKind.ActivityRankInfo, E_ConnectChoose.Info_ActivityRank, E_ConnectType.Post, _object_data, (_value) =>
        {
            ManagerInfo.BuhoLog("GetActivityRankingTop", _value);
            // A failed check reports (false, false), and nothing is saved to the player data.
            if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("BattleMenuPanel_ActivityRank"), _value, null) == false)
            {
                _callback(false, false);
                return;
            }
            else
            {
                ManagerSave.Player.SetRankingInfo(EventID,  _value["my_score"].IntNum, _value["my_rank"].IntNum );
                // A start of 1 is treated as the first page and goes to SetRankingData; any other
                // start goes to UpdataRankingData.
                if (start == 1)
                    ManagerSave.Player.SetRankingData(EventID, _value);
                else
                    ManagerSave.Player.UpdataRankingData(EventID, _value);
                // The second flag marks the end of the list: with size 20 and 12 entries returned
                // it is true, and with 20 returned it is false.
                _callback(true, (_value["list"].Count < size));
                return;
            }
        },true);
    }


    public void RequestExangeInfo(System.Action<bool, ZalviMex.NetworkData.ResponseActivityInfo> inCallback)
    {
        serverConnect.JsonConnectNew("activity/getExchangeInfo", E_ConnectType.Post,
            new SimpleJson.JsonObject(),
            (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
            {
                var model = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseActivityInfo>(inResultJson);
                // On failure the deserialized model, which may be null, is still passed to the
                // callback, and the stored exchange data is left unchanged.
                if (model == null || inError.IsError)
                {
                    if (inCallback != null)
                        inCallback(false, model);
                    return;
                }
                ManagerSave.Player.ActivityExchange.SetData(model.info);
                if (inCallback != null)
                    inCallback(true, model);
            }, true, string.Empty);
    }

    public void RequestActivityExange(int inActivityIdx, int inConsumeIdx, System.Action<bool, ZalviMex.NetworkData.ResponseActivityExange> inCallback)
    {
        // Each exchange request asks for exactly one item, since amount is fixed at 1.
        var request = new ZalviMex.NetworkData.RequestActivity
        {
            activity_id = inActivityIdx,
            index = inConsumeIdx,
            amount = 1,
        };

        var postJson = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);
        serverConnect.JsonConnectNew("activity/exchangeItem", E_ConnectType.Post,
            postJson,
            (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
            {
                var model = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseActivityExange>(inResultJson);
                if (model == null || inError.IsError)
                {
                    if (inCallback != null)
                        inCallback(false, model);
                    return;
                }
                // Tickets are updated only when the response carries ticket data.
                if (model.ticket != null)
                    ManagerSave.Player.UpdateTickets(model.ticket);
                if (inCallback != null)
                    inCallback(true, model);
            }, true, string.Empty);
    }
}
