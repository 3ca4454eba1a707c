/*
 * Fetches friendly-match battle data by posting the caller's JSON unchanged through the shared
 * baseConnect, which Init must set first, and returns the logged response unchecked.
 */
using UnityEngine;
using System;

public class ConnectFriendly : MonoBehaviour
{
	static baseConnect serverConnect;
	
	public void Init()
	{
		//------------------------------------------
		// 接続クラスの割り当て
		//------------------------------------------
		serverConnect = this.gameObject.GetComponent<baseConnect>();
	}
	
    /// <summary>
    /// 交流試合バトルデータ取得
    /// </summary>
    /// <param name="_json">リクエスト送信データ</param>
    public void DoGetBattles(JSONObject _json, Action<JSONObject> _callback)
	{
        serverConnect.JsonConnect(E_ConnectKind.Friendly, E_ConnectChoose.Friendly_GetBattles, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
			ManagerInfo.BuhoLog("Friendly_GetBattles",_value,ManagerInfo.LogType.Normal);

			_callback (_value);
		});
	}
}
