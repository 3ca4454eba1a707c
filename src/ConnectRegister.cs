/*
 * Sends the questionnaire and exchange-code requests to "register/..." paths through
 * baseConnect.JsonConnectNew and reports each outcome through a callback. Init must run first to
 * set the shared static connection.
 */
using ZalviMex.NetworkData;
using SimpleJson;
using System;
using Util;
using UnityEngine;

public class ConnectRegister : MonoBehaviour
{
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}

	public void RequestQuestionnaire(Action<bool> inCallback)
	{
		serverConnect.JsonConnectNew("register/questionnaire", E_ConnectType.Post, new SimpleJson.JsonObject(), (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			// Passes inError.IsError directly, so here true means the request failed, which is the
			// opposite of the other requests' success flag.
			if (inCallback != null)
				inCallback(inError.IsError);
		}, true, string.Empty);
	}

	public void RequestNumberExchange(string inCode, Action<bool, ResponseExchange> inCallback)
	{
		JsonObject sendJson = new JsonObject();
		sendJson.Add("code", inCode);

		serverConnect.JsonConnectNew("register/codes", E_ConnectType.Post, sendJson, (NetworkError inError, JsonObject inResultJson) =>
		{
			// Deserialized with Util.JsonSerializer; on failure the callback still receives this
			// result, which may be null, so it can read any returned details.
			ResponseExchange result = JsonSerializer.s_JsonSerializer.Deserialize<ResponseExchange>(inResultJson);
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, result);
				return;
			}

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
	}
}
