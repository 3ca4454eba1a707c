/*
 * Sends the two mail requests, claiming a gift and deleting mail. Each forwards the caller's
 * JSONObject through baseConnect.JsonConnect, logs the reply and passes it to a callback that must
 * not be null.
 */
using System;
using UnityEngine;

public class ConnectMail : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances and null until Init has run.
	/// </summary>
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}

	public void DoGetGift(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Mail, E_ConnectChoose.Mail_GetGift, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				ManagerInfo.BuhoLog("Mail_GetGift", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}

	public void DoDelMail(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Mail, E_ConnectChoose.Mail_DelMail, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				ManagerInfo.BuhoLog("Mail_DelMail", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}
}
