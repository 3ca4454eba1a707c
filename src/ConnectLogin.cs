/*
 * Sends the login, account-registration and server-list requests to the server and hands each
 * reply back through a callback. The Do* methods pass a caller-built JSONObject to
 * baseConnect.JsonConnect, routed by connect-kind and choice enums, log the reply with
 * ManagerInfo.BuhoLog under a fixed tag, then return it to the caller unchanged. RequestServerList
 * builds its own request body, posts it to the "user/signin" path through JsonConnectNew and
 * parses the reply into a ResponseServerList. Init must run before any request, because every
 * method calls through the static serverConnect.
 */
using System;
using ZalviMex.NetworkData;
using SimpleJson;
using Util;
using UnityEngine;

public class ConnectLogin : MonoBehaviour
{
	/// <summary>
	/// Static, so every ConnectLogin instance shares it and the most recent Init call decides which
	/// baseConnect is used; it stays null until Init runs.
	/// </summary>
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}

	/// <summary>
	/// The callback is invoked with no null check, so callers must always supply one; this holds
	/// for every Do* method here.
	/// </summary>
	public void DoSignIn(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Signin, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				ManagerInfo.BuhoLog("Login_Signin", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}

	public void DoCreateNewPlayer(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Create, E_ConnectType.Post, _json,
			delegate(JSONObject _value)
			{
				ManagerInfo.BuhoLog("Login_Create", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}

	/// <summary>
	/// Uses GET with a new empty JSONObject, so the caller supplies no request data.
	/// </summary>
	public void DoHelloWorld(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Hello, E_ConnectType.Get, new JSONObject(),
			delegate(JSONObject _value)
			{
				ManagerInfo.BuhoLog("Hello_World", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}

	public void DoAccountRegister(JSONObject _json, Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Login, E_ConnectChoose.Login_Register, E_ConnectType.Post, _json,
			delegate (JSONObject _value)
			{
				ManagerInfo.BuhoLog("Login_Register", _value, ManagerInfo.LogType.Normal);
				_callback(_value);
			}
		);
	}


    /// <summary>
    /// The body combines the stored account fields, the caller's version string and the device
    /// name, model and operating system reported by UnityEngine.SystemInfo.
    /// </summary>
    public void RequestServerList(AccountData inData, string inVersion, Action<bool, ResponseServerList, NetworkError> inCallback)
    {
        SimpleJson.JsonObject jsonObj = new SimpleJson.JsonObject();
        jsonObj.Add("type", inData.AccountTypeIdx);
        jsonObj.Add("account", inData.AccountID);
        jsonObj.Add("password", inData.AccountPassword);
        jsonObj.Add("version", inVersion);
        jsonObj.Add("deviceName", SystemInfo.deviceName);
        jsonObj.Add("deviceModel", SystemInfo.deviceModel);
        jsonObj.Add("operatingSystem", SystemInfo.operatingSystem);
		jsonObj.Add("sessionid", inData.ZalvaLiaSession);
		jsonObj.Add("token", inData.ZalvaLiaToken);
		jsonObj.Add("fbUserID", inData.FacebookId);

        // This call passes the account server address from ManagerMain.GameMain as its last
        // argument, where most other calls pass string.Empty.
        serverConnect.JsonConnectNew("user/signin", E_ConnectType.Post, jsonObj, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            ResponseServerList result = JsonUtility.FromJson<ResponseServerList>(inResultJson.ToString());
            // A null parse result and a network error both report false, but the parsed result,
            // which may itself be null, and the error still reach the callback so it can inspect
            // them.
            if (result == null || inError.IsError)
            {
                if (inCallback != null)
                    inCallback(false, result, inError);
                return;
            }
            if (inCallback != null)
                inCallback(true, result, inError);
        }, true, ManagerMain.GameMain.GetAccountServerIp);
    }
}
