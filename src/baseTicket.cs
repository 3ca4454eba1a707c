/*
 * Defines a ticket's settings and its buy price tiers, and moves tickets to and from
 * semicolon-separated editor rows. ReadCsvLine reads columns in the same order that WriteCsvLine
 * writes them and WriteCsvTitle names them, so the three must change together. Localized name and
 * description travel separately through the localize methods, keyed by Id. Clone and SetData copy
 * every field, creating new baseTicketBuy objects for the tiers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Util;

[Serializable]
public class baseTicketBuy
{
	public int Count;

	public int Price;

	public baseTicketBuy()
	{
		Count = 0;
		Price = 0;
	}

	public baseTicketBuy(baseTicketBuy inOther)
	{
		SetData(inOther);
	}

	public void SetData(baseTicketBuy inOther)
	{
		Count = inOther.Count;
		Price = inOther.Price;
	}

	public baseTicketBuy Clone()
	{
		baseTicketBuy outOther = new baseTicketBuy();

		outOther.SetData(this);

		return outOther;
	}
}

[Serializable]
public class baseTicket : IEditorData
{
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";

	public baseLocalMessage LocalizeName;

	public baseLocalMessage LocalizeDescription;

	public int Id;

	public bool Cd;

	public int CdSec;

	public bool Recharge;

	public int RechargeSec;

	public int MaxCount;

	public bool CanBuy;

	public bool BuyLimit;

	public E_CostKind PriceType;

	/// <summary>
	/// unitTicket walks these tiers in list order and stops at the first whose Count exceeds the
	/// next purchase, so they should ascend by Count.
	/// </summary>
	public List<baseTicketBuy> BuyTable = new List<baseTicketBuy>();

	public string IconId;

	public bool Enable;

	public ETicketUseType UseType;

	public int LotteryId;

	public bool UseNotification;

	public string NotificationTitleKey = string.Empty;

	public string NotificationMessageKey = string.Empty;
	public bool ShowInBackpack;

	public baseTicket()
	{
	}

	/// <summary>
	/// Satisfies the interface by returning the typed copy.
	/// </summary>
	IEditorData IEditorData.Clone()
	{
		return Clone();
	}

	public string Name { get { return LocalizeName.GetMessage(); } }

	public string KeyName { get { return string.Format(LocalizeKeyName, Id); } }

	public string Description { get { return LocalizeDescription.GetMessage(); } }

	public string KeyDescription { get { return string.Format(LocalizeKeyDescription, Id); } }

	public void SetData(baseTicket inOther)
	{
		this.LocalizeName = inOther.LocalizeName;
		this.LocalizeDescription = inOther.LocalizeDescription;

		this.Id = inOther.Id;
		this.Cd = inOther.Cd;
		this.CdSec = inOther.CdSec;
		this.Recharge = inOther.Recharge;
		this.RechargeSec = inOther.RechargeSec;
		this.MaxCount = inOther.MaxCount;
		this.CanBuy = inOther.CanBuy;
		this.BuyLimit = inOther.BuyLimit;
		this.PriceType = inOther.PriceType;
		// Each tier becomes a new baseTicketBuy, so editing the copy's tiers leaves the source's
		// tiers unchanged.
		this.BuyTable = inOther.BuyTable.ConvertAll(x => new baseTicketBuy(x));
		this.IconId = inOther.IconId;
		this.Enable = inOther.Enable;
		this.UseType = inOther.UseType;
		this.LotteryId = inOther.LotteryId;
		this.UseNotification = inOther.UseNotification;
		this.NotificationTitleKey = inOther.NotificationTitleKey;
		this.NotificationMessageKey = inOther.NotificationMessageKey;
		this.ShowInBackpack = inOther.ShowInBackpack;
	}

	public baseTicket Clone()
	{
		baseTicket outOther = new baseTicket();

		outOther.SetData(this);

		return outOther;
	}

	public string PriceName { get { return OwnerKindHelper.GetCostKindName(PriceType); } }

	/// <summary>
	/// 0 when buying is off or there are no tiers, otherwise the first tier's price.
	/// </summary>
	public int FirstBuyPrice { get { return BuyTable.Count == 0 || !CanBuy ? 0 : BuyTable[0].Price; } }
	/// <summary>
	/// The localized template receives the ticket's name as {0}, and NotificationMessage works the
	/// same way.
	/// </summary>
	public string NotificationTitle{ get { return string.Format( LocalizeManager.Instance.GetMessage( this.NotificationTitleKey ), this.Name ); } }
	public string NotificationMessage{ get { return string.Format( LocalizeManager.Instance.GetMessage( this.NotificationMessageKey ), this.Name ); } }

	#region IEditorData
	public int DataEditorId()
	{
		return Id;
	}

	public string DataEditorName()
	{
		return LocalizeName.GetEditorMessage();
	}

	public void SetData(IEditorData inOther)
	{
		SetData((baseTicket)inOther);
	}

	/// <summary>
	/// Columns are cut off the front of the line at each ';' in WriteCsvLine order; a non-numeric
	/// Id, CdSec, RechargeSec, MaxCount or PriceType makes int.Parse throw.
	/// </summary>
	public void ReadCsvLine(string inLine)
	{
		string result;

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.Id = int.Parse(result);

		// The Name column is read only to skip past it; the name arrives through
		// ReadCsvLineLocalize.
		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");


		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		// Flags are true only for the exact text 1; anything else reads as false.
		this.Cd = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.CdSec = int.Parse(result);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.Recharge = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.RechargeSec = int.Parse(result);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.MaxCount = int.Parse(result);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.CanBuy = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.BuyLimit = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.PriceType = (E_CostKind)int.Parse(result);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		// The BuyTable column holds JSON of a ListData wrapper, because JsonUtility cannot read a
		// bare list at top level.
		var list = JsonUtility.FromJson<ListData<baseTicketBuy>>(result);
		this.BuyTable = list.Datas;

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.IconId = result;
		
		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.Enable = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		var type = 0;
		// UseType and LotteryId fall back to 0 when their text is empty or not a number, instead
		// of throwing.
		this.UseType = (ETicketUseType)(int.TryParse(result, out type) ? type : 0);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		int.TryParse(result, out this.LotteryId);

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.UseNotification = result.Equals("1");

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.NotificationTitleKey = result;

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.NotificationMessageKey = result;

		result = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
		this.ShowInBackpack = result.Equals("1");
	}

	public string WriteCsvTitle()
	{
		string outLine = string.Empty;

		outLine += "Id;";
		outLine += "Name;";
		outLine += "Cd;";
		outLine += "CdSec;";
		outLine += "Recharge;";
		outLine += "RechargeSec;";
		outLine += "MaxCount;";
		outLine += "CanBuy;";
		outLine += "BuyLimit;";
		outLine += "PriceType;";
		outLine += "BuyTable;";
		outLine += "IconId;";
		outLine += "Enable;";
		outLine += "UseType;";
		outLine += "LotteryId;";
		outLine += "UseNotification;";
		outLine += "NotificationTitleKey;";
		outLine += "NotificationMessageKey;";
		outLine += "ShowInBackpack;";
	
		return outLine;
	}

	public string WriteCsvLine()
	{
		string outLine = string.Empty;

		outLine += string.Format("{0};", Id);
		// The name is written for people reading the sheet; ReadCsvLine ignores it.
		outLine += string.Format("{0};", LocalizeName.GetEditorMessage());
		outLine += string.Format("{0};", this.Cd ? "1" : "0");
		outLine += string.Format("{0};", this.CdSec);
		outLine += string.Format("{0};", this.Recharge ? "1" : "0");
		outLine += string.Format("{0};", this.RechargeSec);
		outLine += string.Format("{0};", this.MaxCount);
		outLine += string.Format("{0};", this.CanBuy ? "1" : "0");
		outLine += string.Format("{0};", this.BuyLimit ? "1" : "0");
		outLine += string.Format("{0};", (int)this.PriceType);
		// The list is wrapped for the same JsonUtility reason as in ReadCsvLine.
		var json = JsonUtility.ToJson(new ListData<baseTicketBuy>(BuyTable));
		outLine += string.Format("{0};", json);
		outLine += string.Format("{0};", this.IconId);
		outLine += string.Format("{0};", this.Enable ? "1" : "0");
		outLine += string.Format("{0};", (int)this.UseType);
		outLine += string.Format("{0};", this.LotteryId);
		outLine += string.Format("{0};", this.UseNotification ? "1" : "0");
		outLine += string.Format("{0};", this.NotificationTitleKey);
		outLine += string.Format("{0};", this.NotificationMessageKey);
		outLine += string.Format("{0};", this.ShowInBackpack ? "1" : "0");

		return outLine;
	}

	/// <summary>
	/// Both messages are found by Id-based keys; for example, Id 12 gives 12_Name and
	/// 12_Description.
	/// </summary>
	public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
	{
		this.LocalizeName = inLocalizeDatas.GetMessage(KeyName);
		this.LocalizeDescription = inLocalizeDatas.GetMessage(KeyDescription);
	}

	/// <summary>
	/// Overwrites any message already stored under these keys.
	/// </summary>
	public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
	{
		outLocalizeDatas[KeyName] = this.LocalizeName;
		outLocalizeDatas[KeyDescription] = this.LocalizeDescription;
	}
	#endregion
}
