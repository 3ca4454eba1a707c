/*
 * Wraps the battle server requests for a scene object. Each public method posts a request through
 * the baseConnect component that Init finds, then hands the reply to the caller's callback. The
 * older calls use JsonConnect with an endpoint chosen by enum, log the raw JSONObject and pass it
 * on unchanged. BattleGetNewStarReward and Sweep use JsonConnectNew with a path string and typed
 * request and response objects, and they apply the result to ManagerSave.Player before they report
 * success or failure. Init must run before any request, because every method uses the shared
 * connection. BattleEnd and BattleLazarus can answer locally without contacting the server.
 */
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

public class ConnectBattle : MonoBehaviour 
{
	/// <summary>
	/// Because this field is static, every ConnectBattle instance shares it. It stays null until
	/// Init runs, and a later Init on another object replaces it for all of them.
	/// </summary>
	static baseConnect serverConnect;
    public ConnectBattle()
    {
    }

	public void Init()
	{
		// Takes the baseConnect on the same GameObject, so this component must sit beside it.
		serverConnect= gameObject.GetComponent<baseConnect>();
	}



    public void BattleBegin(JSONObject _json, Action<JSONObject> _callback)
	{
		// Posts the caller's JSON as it is, logs the reply under the Battle_Begin tag and passes
		// it through unchanged. _callback is invoked directly, so it must not be null.
		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Begin, E_ConnectType.Post, _json, 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog("Battle_Begin", _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});
	}

	public void BattleEnd(JSONObject _json, Action<JSONObject> _callback)
	{

        // A cached battle id of 100001 short-circuits the call. The caller gets a locally built
        // reply object at once, and no end request is sent for this battle.
        if (ManagerTempInfo.Temp.NewBattleCache.BattleID == 100001)
        {
            // for tutorial 
            JSONObject jobj = new JSONObject();
            jobj.AddField("error", false);
            jobj["error"].AddField("code", "0");
            _callback(jobj);
            return;
        }

		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_End, E_ConnectType.Post, _json, 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog("Battle_End", _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});
		
	}
	public void BattleLottery(Action<JSONObject> _callback)
	{
		// Sends an empty JSONObject body, so nothing from the caller travels with this request.
		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Lottery, E_ConnectType.Post, new JSONObject(), 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog("Battle_Lottery", _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});

	}
	
	public void BattleLazarus(JSONObject _json, Action<JSONObject> _callback)
	{
		// Looks up the standalone setting in the scene on every call. When it exists and reports
		// standalone mode, the caller gets an empty JSONObject straight away instead of a server
		// reply.
		BattleStandaloneSetting settings = GameObject.FindObjectOfType<BattleStandaloneSetting>();
		if(settings!=null && settings.IsStandaloneMode())
		{
			_callback(new JSONObject());
			return;
		}
		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_Lazarus, E_ConnectType.Post, _json, 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog(E_ConnectChoose.Battle_Lazarus.ToString(), _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});
		
	}
	
	public void BattleSetWave(JSONObject _json, Action<JSONObject> _callback)
	{
		// Same pass-through as BattleBegin: post, log under the enum name, then hand the reply on.
		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_SetWave, E_ConnectType.Post, _json, 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog(E_ConnectChoose.Battle_SetWave.ToString(), _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});
		
	}
	
	public void BattleGetWave(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_GetWave, E_ConnectType.Post, _json, 
			(JSONObject _value)=>
			{	
				ManagerInfo.ValvatecLog(E_ConnectChoose.Battle_GetWave.ToString(), _value, ManagerInfo.LogType.Normal); 
				_callback(_value);

			});
		
	}
	
	public void BattleGetNewStarReward(RequestNewStrtRewardData inData, Action<bool, ResponseNewStrtRewardData> inCallback)
	{
		// Serializes the typed request with the shared JsonSerializer; JsonConnectNew takes the
		// result as its body.
		var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(inData);
		serverConnect.JsonConnectNew("battle/getNewStarReward", E_ConnectType.Post, jsonValue,
							(NetworkError inError, JsonObject inResultJson)=>
							{
								// The reply is deserialized before the error flag is checked.
								// Either a null result or an error makes the call report (false,
								// null).
								ResponseNewStrtRewardData resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseNewStrtRewardData>(inResultJson);
								if(resultData==null || inError.IsError)
								{
									if(inCallback!=null)
									inCallback(false, null);
									return;
								}
								// Rewards are applied to the saved player before the success
								// callback fires, so the caller already sees the updated state. A
								// reply without a reward skips the update but still counts as
								// success.
								if(resultData.reward!=null)
									ManagerSave.Player.UpdateReward(resultData.reward, new LogParam(){Event=string.Empty, Action="BattleGetNewStarReward", Label=string.Empty, Value=0});
								if(inCallback!=null)
									inCallback(true, resultData);
							}, true);
	}

    public void Getbuff(Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_GetBuff, E_ConnectType.Post, new JSONObject(),
            (JSONObject _value) =>
            {
                ManagerInfo.ValvatecLog(E_ConnectChoose.Battle_GetBuff.ToString(), _value, ManagerInfo.LogType.Normal);
                _callback(_value);

            });
    }

    public void RequestNewBattleBegin(RequestPveData inData, Action<JSONObject> inCallback)
    {
        // Starts from the battle cache's JSON and adds the five request fields to it, so whatever
        // the cache already holds travels with the begin request.
        JSONObject CacheJson = ManagerTempInfo.Temp.NewBattleCache.GetCache();
        CacheJson.AddField("event_id", inData.event_id);
        CacheJson.AddField("battle_id", inData.battle_id);
        CacheJson.AddField("battle_type", inData.battle_type);
        CacheJson.AddField("team_id", inData.team_id);
        CacheJson.AddField("friend_id", inData.friend_id);
        // Passes true as the trailing argument, the slot ConnectChat fills with its
        // bShowConnecting flag. Unlike the older methods, this one tolerates a null inCallback.
        serverConnect.JsonConnect(E_ConnectKind.Battle, E_ConnectChoose.Battle_NewBegin, E_ConnectType.Post, CacheJson,
            (JSONObject _value) =>
            {
                ManagerInfo.ValvatecLog("Battle_NewBegin", _value, ManagerInfo.LogType.Normal);
                if (inCallback != null)
                    inCallback(_value);
            }, true);
    }

    public void Sweep(RequestSweepData inData, Action<bool, ResponseSweepData> inCallback)
    {
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(inData);
        serverConnect.JsonConnectNew("battle/sweep", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                ResponseSweepData resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSweepData>(inResultJson);
                                if (resultData == null || inError.IsError)
                                {
                                    if (inCallback != null)
                                        inCallback(false, null);
                                    return;
                                }

                                // Update player biscuit
                                ManagerSave.Player.PlayerBiscuit = resultData.biscuit;
                                // DateTimeHelper parses the string form of the biscuit time into a
                                // DateTime before it is stored.
                                ManagerSave.Player.PlayerBiscuitTime = DateTimeHelper.GetDateTime(resultData.biscuit_time.ToString());

                                ManagerSave.Player.BattleSweepTime = resultData.battle_sweep_time;
                                ManagerSave.Player.BattleSweepCount = resultData.battle_sweep_count;
                                // Coin is added to PlayerCoin here and also goes into the reward
                                // list passed to UpdateReward.
                                if (resultData.coin > 0)
                                {
                                    ManagerSave.Player.PlayerCoin += resultData.coin;
                                    // The reward container and its info list are created on
                                    // demand, so the coin entry can be appended even when the
                                    // server sent no reward.
                                    if (resultData.reward == null)
                                    {
                                        resultData.reward = new RewardData();
                                    }
                                    // The coin amount goes in the third slot of this four-number
                                    // entry; the other slots are fixed values used as they stand.
                                    List<int> coindata = new List<int> { 5 , 0 , resultData.coin , 0 };
                                    if (resultData.reward.info == null)
                                    {
                                        resultData.reward.info = new List<List<int>>();
                                    }
                                    resultData.reward.info.Add(coindata);
                                }
                                // UpdateReward runs on every successful reply and receives the
                                // reward list with any coin entry added above.
                                ManagerSave.Player.UpdateReward(resultData.reward, new LogParam() { Event = string.Empty, Action = "BattleSweep", Label = string.Empty, Value = 0 });
                                if (inCallback != null)
                                    inCallback(true, resultData);
                            }, true);
    }
}
