// baseConnect: the game's HTTP transport to its servers, added by ManagerConnect to its object and
// reached by every Connect* component through GetComponent<baseConnect>().
//
// The envelope (the server stand-in, stubs/GameServer, matches it):
// - JsonConnect(kind, choose, type, json, callback[, isShowWaiting]) goes to
//   <GameServerIp>/<kind>/<choose>, e.g. http://127.0.0.1:8080/Login/Login_Signin (the enum names).
// - JsonConnectNew(path, type, json, callback[, isShowWaiting, serverIp]) goes to
//   <serverIp, or GameServerIp when empty>/<path>, a leading '/' of path dropped
//   (e.g. <AccountServerIp>/user/signin). An address without a scheme gets "http://".
// - Post sends the request JSON as the body (Content-Type: application/json). Get sends no body: the
//   JSON goes in the query, ?json=<escaped JSON>.
// - Every request carries the headers "token" (ManagerMain.GameMain.Token, which sign-in sets from
//   the server's reply) and "playerid" (ManagerMain.GameMain.PlayerID); both are empty before sign-in.
// - The reply is one JSON object: the response fields plus
//   "error": {"code": "0", "description": ""}. Code "0" is success; any other code is an error
//   (NetworkError.IsError, ManagerInfo.CallbackCheck, shown as the text "Server_<code>"). A code in
//   ReloadCodeList sends the player back to sign-in.
// - No reply, or a reply that is not JSON: JsonConnect hands the callback a NULL JSONObject (which
//   CallbackCheck reads as 404); JsonConnectNew hands it the error code "404" and an empty JsonObject.
// - The connect panel (ConnectPanel) stays open while any request that asked for it is in flight.
// Replies come back in the frame loop: each request is a coroutine on this component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UGui;
using ZalviMex.NetworkData;

public class baseConnect : MonoBehaviour
{
	/// <summary>
	/// Error codes after which the game goes back to sign-in: 2010 the app must be updated,
	/// 2031 the client is out of sync with the server, 2047 the token expired.
	/// </summary>
	public static List<int> ReloadCodeList = new List<int> { ManagerSignIn.NeedUpdateAppErrorCode, 2031, ManagerSignIn.TokenExpireErrorCode };

	public const string TokenHeader = "token";
	public const string PlayerIdHeader = "playerid";
	public const string GetQueryKey = "json";

	/// <summary>
	/// Requests in flight that show the connect panel.
	/// </summary>
	private int mWaitingCount = 0;

	/// <summary>
	/// Sends a request keyed by module and action to the game server; the callback gets the whole
	/// reply, which the caller checks with ManagerInfo.CallbackCheck.
	/// </summary>
	public void JsonConnect(E_ConnectKind inKind, E_ConnectChoose inChoose, E_ConnectType inType, JSONObject inJson,
		Action<JSONObject> inCallback, bool isShowWaiting = true)
	{
		string url = BuildUrl(ManagerMain.GameMain.GetGameServerIp, inKind.ToString() + "/" + inChoose.ToString());
		string body = inJson == null ? "{}" : inJson.ToString();
		StartCoroutine(Send(url, inType, body, isShowWaiting, (string inText, string inError) =>
		{
			if (inCallback != null)
				inCallback(new JSONObject(inText));
		}));
	}

	/// <summary>
	/// Sends a request keyed by path, to the game server or to inServerIp when one is given; the
	/// callback gets the reply's error and the whole reply.
	/// </summary>
	public void JsonConnectNew(string inPath, E_ConnectType inType, SimpleJson.JsonObject inJson,
		Action<NetworkError, SimpleJson.JsonObject> inCallback, bool isShowWaiting = true, string inServerIp = "")
	{
		string host = string.IsNullOrEmpty(inServerIp) ? ManagerMain.GameMain.GetGameServerIp : inServerIp;
		string url = BuildUrl(host, inPath);
		string body = inJson == null ? "{}" : inJson.ToString();
		StartCoroutine(Send(url, inType, body, isShowWaiting, (string inText, string inError) =>
		{
			SimpleJson.JsonObject result = ParseReply(inText);
			NetworkError error = new NetworkError();
			if (result == null)
			{
				result = new SimpleJson.JsonObject();
				error.code = "404";
				error.description = inError;
			}
			else
			{
				object errorValue;
				SimpleJson.JsonObject errorJson = result.TryGetValue("error", out errorValue) ? errorValue as SimpleJson.JsonObject : null;
				if (errorJson != null)
				{
					object value;
					error.code = errorJson.TryGetValue("code", out value) && value != null ? Convert.ToString(value) : null;
					error.description = errorJson.TryGetValue("description", out value) && value != null ? Convert.ToString(value) : null;
				}
			}

			// The same message and return to sign-in as the JsonConnect callers get from CallbackCheck.
			if (ReloadCodeList.Contains(error.Code))
				ManagerInfo.CallbackCheck(inPath, new JSONObject(inText));

			if (inCallback != null)
				inCallback(error, result);
		}));
	}

	/// <summary>
	/// host + "/" + path, with "http://" put before a host that names no scheme.
	/// </summary>
	public static string BuildUrl(string inHost, string inPath)
	{
		string host = string.IsNullOrEmpty(inHost) ? string.Empty : inHost.TrimEnd('/');
		if (host.IndexOf("://", StringComparison.Ordinal) < 0)
			host = "http://" + host;
		return host + "/" + (inPath ?? string.Empty).TrimStart('/');
	}

	private static SimpleJson.JsonObject ParseReply(string inText)
	{
		if (string.IsNullOrEmpty(inText))
			return null;
		try
		{
			return SimpleJson.SimpleJson.DeserializeObject(inText) as SimpleJson.JsonObject;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Sends one request and waits for the reply; inDone gets the reply text and the transport
	/// error (empty when there was none).
	/// </summary>
	private IEnumerator Send(string inUrl, E_ConnectType inType, string inBody, bool isShowWaiting, Action<string, string> inDone)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		headers[TokenHeader] = ManagerMain.GameMain.Token ?? string.Empty;
		headers[PlayerIdHeader] = ManagerMain.GameMain.PlayerID ?? string.Empty;

		if (isShowWaiting)
			ShowWaiting();

		WWW www;
		if (inType == E_ConnectType.Get)
			www = new WWW(inUrl + "?" + GetQueryKey + "=" + Uri.EscapeDataString(inBody), null, headers);
		else
			www = new WWW(inUrl, Encoding.UTF8.GetBytes(inBody), headers);

		yield return www;

		// The panel closes before the callback runs, so a message box the callback opens is on top.
		if (isShowWaiting)
			HideWaiting();

		string text = www.text;
		string error = www.error;
		ManagerInfo.BuhoLog(inUrl, string.IsNullOrEmpty(error) ? text : error, string.IsNullOrEmpty(error) ? ManagerInfo.LogType.Normal : ManagerInfo.LogType.Error);
		inDone(text, error ?? string.Empty);
	}

	private void ShowWaiting()
	{
		mWaitingCount++;
		// Shown on every request, since a scene change may have taken the panel away.
		CanvasControl.Instance.ShowPanel<ConnectPanel>(ConnectPanel.Name);
	}

	private void HideWaiting()
	{
		mWaitingCount--;
		if (mWaitingCount > 0)
			return;
		mWaitingCount = 0;
		CanvasControl.Instance.HidePanel<ConnectPanel>();
	}
}
