/*
 * Sends the requests for renaming, team setup, equipment, items, achievements, skill tree,
 * missions, album, supporters, selling, preregistration and fast-account lookup. Most Do* methods
 * forward a caller-built JSONObject through baseConnect.JsonConnect, routed by a Revision enum
 * choice, and pass the reply straight to the callback. The Request* methods build their own
 * SimpleJson body and post it to a path through JsonConnectNew. RequestSaveTeamup and
 * RequestEquipSell also update ManagerSave before calling back. Revision, SetFastPwd and
 * FindFastAcc additionally write the reply to the Unity console.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;
using UnityEngine;

public class ConnectRevision : MonoBehaviour
{
	/// <summary>
	/// Static, so all instances share one connection, and every request depends on Init having set
	/// it.
	/// </summary>
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}

	/// <summary>
	/// Like every Do* method here, the callback is invoked without a null check, so it must be
	/// supplied.
	/// </summary>
	public void DoRename(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Rename, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

	public void DoTeamup(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Teamup, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    /// <summary>
    /// Works like the PvP team save but posts to "revision/teamup" and writes the returned teams
    /// into PlayerTeams rather than PvpTeams.
    /// </summary>
    public void RequestSaveTeamup(TeamsData inNewTeamData, System.Action<bool, ResponseSaveTeamup> inCallback)
    {
        RequestSaveTeamup newRequestSaveTeamup = new RequestSaveTeamup();
        newRequestSaveTeamup.teams = inNewTeamData;
        SimpleJson.JsonObject json = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(newRequestSaveTeamup);

		serverConnect.JsonConnectNew("revision/teamup", E_ConnectType.Post, json, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseSaveTeamup saveTeamupResult = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSaveTeamup>(inResultJson);

			if (saveTeamupResult == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, null);
				return;
			}

			// The teams are replaced only when the reply includes them.
			if (saveTeamupResult.teams != null)
                ManagerSave.Player.PlayerTeams = saveTeamupResult.teams;

			if (inCallback != null)
				inCallback(true, saveTeamupResult);
		}, true, string.Empty);
    }

    
    public void DoEquip(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Equip, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

	public void DoUnEquip(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_UnEquip, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}
		public void DoUseItem(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_UseItem, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

	public void DoAchievement(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Achievement, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    public void DoSkillTree(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Skilltree, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    public void DoReplyMission(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_ReplyMission, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    public void DoGetAchiGift(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_GetAchiGift, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    public void DoAlbum(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Album, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

    public void DoSupporter(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Supporter, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}
		
	public void DoSell(JSONObject _json, System.Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Sell, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				_callback(_value);
			}
		);
	}

	/// <summary>
	/// The callback receives the parsed result even on failure, so it may be null or lack its list.
	/// </summary>
	public void RequestEquipSell(List<string> inUUIDs, System.Action<bool, ResponseEquipSell> inCallback)
    {
        RequestEquipSell newRequestSell = new RequestEquipSell();
        newRequestSell.kind = 2;            // 賣出
        newRequestSell.list = inUUIDs;
        SimpleJson.JsonObject json = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(newRequestSell);

		serverConnect.JsonConnectNew("/equip/sell", E_ConnectType.Post, json, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseEquipSell result = JsonSerializer.s_JsonSerializer.Deserialize<ResponseEquipSell>(inResultJson);
			// A reply without a list counts as a failure, because the loop below needs it to know
			// which equipment to remove.
			if (inError.IsError || result == null || result.list == null)
			{
				if (inCallback != null)
					inCallback(false, result);
				return;
			}

        // Removes only the UUIDs the server returned as sold, not the ones requested, so any the
        // server refused stay in the local save.
        foreach (string eachUUID in result.list)
            ManagerSave.GameSave.DecEquip(eachUUID);

        // The difference must be taken before the coin total is overwritten: a local total of 1200
        // and a returned coin of 1500 give a CoinDiff of 300, and the total then becomes 1500.
        result.CoinDiff = result.coin - ManagerSave.Player.PlayerCoin;
        ManagerSave.Player.PlayerCoin = result.coin;

        if (inCallback != null)
            inCallback(true, result);

		}, true, string.Empty);

    }

    public void DoPreregistration(JSONObject _json, System.Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Preregistration, E_ConnectType.Post, _json,
            delegate (JSONObject _value)
            {
                _callback(_value);
            }
        );
    }

    /// <summary>
    /// Like SetFastPwd and FindFastAcc below, this logs the whole reply with Debug.Log before
    /// passing it on.
    /// </summary>
    public void Revision(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_Prelogin, E_ConnectType.Post, _json,
			delegate (JSONObject _value)
			{
                Debug.Log(_value.ToString());
				_callback(_value);
			}
		);
	}

    public void SetFastPwd(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_SetFastPwd, E_ConnectType.Post, _json,
			delegate (JSONObject _value)
			{
                Debug.Log(_value.ToString());
				_callback(_value);
			}
		);
	}

	public void FindFastAcc(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Revision, E_ConnectChoose.Revision_FindFastAcc, E_ConnectType.Post, _json,
			delegate (JSONObject _value)
			{
                Debug.Log(_value.ToString());
				_callback(_value);
			}
		);
	}

    #region Revion Find my Account 作帳號協助
    /// <summary>
    /// Sends the account and password as "acc" and "pwd" to "user/checkFast" on the account server
    /// address.
    /// </summary>
    public void RequestFindAccountFast(string inAcc, string inPwd, Action<bool, ResponseFindMyAccount> inCallback)
    {
        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        sendJson.Add("acc", inAcc);
        sendJson.Add("pwd", inPwd);

		serverConnect.JsonConnectNew("user/checkFast", E_ConnectType.Post, sendJson, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseFindMyAccount result = JsonUtility.FromJson<ResponseFindMyAccount>(inResultJson.ToString());

			// The network error is copied into the result so the callback can read it, even in the
			// failure case below.
			if(inError != null && result != null)
			{
				result.error = inError;
			}
			
			// On failure the callback still gets the result, which carries the error when parsing
			// succeeded.
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, result);
				return;
			}

			if (inCallback != null)
				inCallback(true, result);
		}, true, ManagerMain.GameMain.GetAccountServerIp);
    }
    #endregion
}
