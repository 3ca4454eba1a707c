/*
 * Forwards event trigger requests: DoEventTrigger posts the caller's JSON unchanged through the
 * shared baseConnect and returns the logged response.
 */
using UnityEngine;
using System;

public class ConnectEvent : MonoBehaviour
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
    /// イベントオブジェクト・イベントトリガーの切り替え
    /// </summary>
    /// <param name="_json">{ "id": イベントトリガー一意ID, "option"? : 選択オプション番号 }</param>
    public void DoEventTrigger(JSONObject _json, Action<JSONObject> _callback)
	{
        serverConnect.JsonConnect(E_ConnectKind.Event, E_ConnectChoose.Event_Trigger, E_ConnectType.Post, _json, (JSONObject _value) =>
        {
			ManagerInfo.BuhoLog("Event_Trigger",_value,ManagerInfo.LogType.Normal);
			// No server error check is made here, and _callback is invoked directly, so it must
			// not be null.
			_callback (_value);
		});
	}
}
