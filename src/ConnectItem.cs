/*
 * Sends item reinforce, mix, evolution, sell and supply-reload requests, plus a mix-table upgrade,
 * through a static baseConnect taken from the same GameObject. Most methods pass a caller-built
 * JSONObject to JsonConnect under an Item choice, log the reply with ManagerInfo.ValvatecLog and
 * forward it unchanged. RequestMixUpgrade instead serializes a typed request for JsonConnectNew
 * and applies the reply to ManagerSave. Init must run before any request.
 */
using UnityEngine;
using System;

public class ConnectItem : MonoBehaviour {
	/// <summary>
	/// Static and separate from the field in ConnectInfo; it is shared by every ConnectItem and
	/// stays null until Init runs.
	/// </summary>
	private static baseConnect serverConnect;

	public ConnectItem () {

	}

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect> ();
	}

	/// <summary>
	/// _callback is invoked without a null check and must be supplied; the wrappers below share
	/// this shape, each naming its own E_ConnectChoose.
	/// </summary>
	public void DoReinforce(JSONObject _json, Action<JSONObject> _callback)//強化
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Reinforce, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_Reinforce.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void DoMix(JSONObject _json, Action<JSONObject> _callback)//素材合成
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Mix, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_Mix.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void DoEvolution(JSONObject _json, Action<JSONObject> _callback)//進化
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_Evolution, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_Evolution.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void DoMakerMix(JSONObject _json, Action<JSONObject> _callback)//創造合成
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_MakerMix, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_MakerMix.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void DoGetMix(JSONObject _json, Action<JSONObject> _callback)//取得合成物
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_GetMix, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_GetMix.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void SellEquip(JSONObject _json, Action<JSONObject> _callback)//賣出裝備
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellEquip, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_SellEquip.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void SellItem(JSONObject _json, Action<JSONObject> _callback)//賣出道具
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellItem, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_SellItem.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void SellMaterial(JSONObject _json, Action<JSONObject> _callback)//販賣素材
	{
		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SellMaterial, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_SellMaterial.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	/// <summary>
	/// Builds the body itself as a list field holding the ints in order, so [3, 7] becomes
	/// {"list":[3,7]}; an empty list still sends an empty array.
	/// </summary>
	public void SupplyReload(System.Collections.Generic.List<int> inList, Action<JSONObject> inCallback)//裝備的補充道具
	{
		var lSrc = "list";

		var lSend = new JSONObject();
		lSend.AddField(lSrc, new JSONObject(JSONObject.Type.ARRAY));

		for(int i = 0; i < inList.Count; i ++) {
			lSend[lSrc].Add(inList[i]);
		}

		serverConnect.JsonConnect(E_ConnectKind.Item, E_ConnectChoose.Item_SupplyReload, E_ConnectType.Post, lSend, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Item_SupplyReload.ToString(), _value, ManagerInfo.LogType.Normal);

			inCallback(_value); },true);
	}
		
	/// <summary>
	/// Upgrades mix table inMixId; the error flag is tested before the null reply, and either case
	/// leads to inCallback(false, ...).
	/// </summary>
	public void RequestMixUpgrade(int inMixId, System.Action<bool, ZalviMex.NetworkData.ResponseMixUpgrade> inCallback) {
		ZalviMex.NetworkData.RequestMixUpgrade lData = new ZalviMex.NetworkData.RequestMixUpgrade() {
			id = inMixId
		};

		var iJsonSrc = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("/mixtable/upgrade", E_ConnectType.Post, iJsonSrc, (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ZalviMex.NetworkData.ResponseMixUpgrade lResponseData = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseMixUpgrade>(inResultJson);
			if(inError.IsError || lResponseData == null) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			// On success the take contents go through NetworkUpdate.TakeUpdate, the server's cp
			// replaces PlayerCreative, and the returned mixtable is written to ManagerSave.Flags.
			NetworkUpdate.TakeUpdate(lResponseData.take);
			ManagerSave.Player.PlayerCreative = lResponseData.cp;
			ManagerSave.Flags.SetMixData(lResponseData.mixtable);

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		}, true);
	}
}
