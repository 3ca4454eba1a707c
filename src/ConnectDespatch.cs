/*
 * Wraps the despatch server calls: each method builds a JSON body, sends it through the shared
 * baseConnect component, copies returned fields into ManagerSave.Player and then hands the
 * response to the caller. Init must run first, because it fills the static serverConnect that
 * every request uses. GetDespatch, SettingDespatch and ReportDespatch go through JsonConnect with
 * an enum-chosen endpoint and pass back the raw JSONObject. ReportRelist uses JsonConnectNew with
 * a path and reports only true or false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConnectDespatch : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares the component found by the most recent Init; it is null
	/// until Init runs, and a request sent before that throws.
	/// </summary>
	static baseConnect serverConnect;
	
	public void Init()
	{
		//------------------------------------------
		// 接続クラスの割り当て
		//------------------------------------------
		serverConnect = this.gameObject.GetComponent<baseConnect>();
	}

    /// <summary>
    /// 出荷情報取得
    /// </summary>
    public void GetDespatch(Action<JSONObject> inCallback)
    {
        // The body is empty; inCallback runs only when ServerCallbackCheck passes and the response
        // has a list field, otherwise it is not called at all.
        serverConnect.JsonConnect(E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Get, E_ConnectType.Post, new JSONObject(), (JSONObject _value) =>
        {
			ManagerInfo.BuhoLog ("Despatch_Get",_value,ManagerInfo.LogType.Normal);
			
			// サーバーエラージャンプハンドリング
			string ServerErrorTitle = LocalizeManager.Instance.GetMessage("EventObj_Error");
			if (ManagerInfo.ServerCallbackCheck(ServerErrorTitle, _value)) {
				if (_value.HasField ("list")) {
                    JSONObject robj = _value["list"];
					// The list is stored before the counts and before inCallback, so the caller
					// already sees the updated player data.
					ManagerSave.Player.SetDespatchInfo(robj);

                    // Both counts are optional; a missing field leaves the previously stored value
                    // in place.
                    if (_value.HasField("re_count"))
                    {
                        ManagerSave.Player.DespatchReCount = _value["re_count"].IntNum;
                    }

                    if (_value.HasField("skip_count"))
                    {
                        ManagerSave.Player.DespatchSkipCount = _value["skip_count"].IntNum;
                    }

                    inCallback(_value);
				}
			}
        });
    }

    /// <summary>
    /// 出荷設定
    /// </summary>
    public void SettingDespatch(int inId, List<int> inPets, bool isDouble, Action<JSONObject> inCallback)
    {
        JSONObject PostJson = new JSONObject();
        JSONObject pets     = new JSONObject();

        // Each pet ID becomes one element of the pets array, in the order given.
        foreach (int pId in inPets)
        {
            pets.Add(pId);
        }

        PostJson.AddField("id", inId);
        PostJson.AddField("pets", pets);
        // The flag is sent as an integer: true becomes 1 and false becomes 0.
        PostJson.AddField("double_reward", isDouble ? 1 : 0);

        // This response is not run through ServerCallbackCheck: crystal is copied whenever it is
        // present, and inCallback is called on every response.
        serverConnect.JsonConnect(E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Setting, E_ConnectType.Post, PostJson, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("SettingDespatch", _value, ManagerInfo.LogType.Normal);

                if (_value.HasField("crystal"))
                {
                    ManagerSave.Player.PlayerCrystal = _value["crystal"].IntNum;
                }

                inCallback(_value);
        });
    }

    /// <summary>
    /// 出荷報告
    /// </summary>
    public void ReportDespatch(int inId, bool isfinish, Action<JSONObject> inCallback)
    {
        JSONObject PostJson = new JSONObject();

        PostJson.AddField("id", inId);
        PostJson.AddField("action", isfinish ? 1 : 0);

        // crystal and skip_count are each applied only if present, and then inCallback gets the
        // raw response.
        serverConnect.JsonConnect(E_ConnectKind.Despatch, E_ConnectChoose.Despatch_Report, E_ConnectType.Post, PostJson, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("ReportDespatch", _value, ManagerInfo.LogType.Normal);

            if (_value.HasField("crystal"))
            {
                ManagerSave.Player.PlayerCrystal = _value["crystal"].IntNum;
            }

            if (_value.HasField("skip_count"))
            {
                ManagerSave.Player.DespatchSkipCount = _value["skip_count"].IntNum;
            }

            inCallback(_value);
        });
    }

    /// <summary>
    /// プレイヤー情報から、出荷リストを再取得
    /// </summary>
    public void ReportRelist(Action<bool> inCallback)
    {
        // Callback in the NetworkError plus SimpleJson form; on error nothing is stored and false
        // is reported, and a null inCallback is tolerated.
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> actionCallback = (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ManagerInfo.BuhoLog("ReportDespatch", inResultJson, ManagerInfo.LogType.Normal);

            if (inError.IsError)
            {
                if (inCallback != null)
                {
                    inCallback(false);
                }
            }
            else
            {
                // Converted to JSONObject so the same field access works; list, re_count,
                // skip_count and crystal are applied independently, so a response without list
                // still updates the counts and crystal.
                JSONObject robj = Util.JsonHelper.JsonObjectToJSONObject(inResultJson);

                if (robj.HasField("list"))
                {
                    JSONObject despatchesObj = robj["list"];
                    ManagerSave.Player.SetDespatchInfo(despatchesObj);
                }

                if (robj.HasField("re_count"))
                {
                    ManagerSave.Player.DespatchReCount = robj["re_count"].IntNum;
                }

                if (robj.HasField("skip_count"))
                {
                    ManagerSave.Player.DespatchSkipCount = robj["skip_count"].IntNum;
                }

                if (robj.HasField("crystal"))
                {
                    ManagerSave.Player.PlayerCrystal = robj["crystal"].IntNum;
                }

                if (inCallback != null)
                {
                    inCallback(true);
                }
            }
        };

        // Sends an empty body; true reaches the caller only after all present fields are stored.
        serverConnect.JsonConnectNew("despatch/relist", E_ConnectType.Post, new SimpleJson.JsonObject(), actionCallback);
    }
}
