/*
 * Holds one tip entry whose text comes from its own localized message or, when UseDefaultKey is
 * set, from a shared localize key; Init(JSONObject) resets and then fills it.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct baseTips
{
	/// <summary>
	/// Pads Id to three digits, so Id 7 gives 007_Info.
	/// </summary>
	public const string LocalizeKeyInfo = "{0:000}_Info";

	public baseLocalMessage LocalizeInfo;

	public bool UseDefaultKey;
	public string DefaultKey;

	public int Id;

	public string TipIcon;


	public string KeyInfo { get { return string.Format(LocalizeKeyInfo, Id); } }

	public string TipInfo { get { return UseDefaultKey ? LocalizeManager.Instance.GetMessage(DefaultKey) : LocalizeInfo.GetMessage(); } }

	public void Init()
	{
		TipIcon = string.Empty;
		LocalizeInfo = new baseLocalMessage();
	}

	public void Init(JSONObject _json)
	{
		Init();

		this.Id = _json.GetIntValue("Id");
		this.TipIcon = _json["Icon"].str;
		this.LocalizeInfo.Init(_json["LocalizeInfo"]);
	}
}
