/*
 * baseAchievement holds static achievement data, with localization keys formed from its ID.
 * unitAchievement pairs that data with player progress read from JSON. It maps the status to a
 * Gift flag and a sort order, and picks the icon bundle from the first character of an icon ID.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct baseAchievement
{
	/// <summary>
	/// Formatted with the ID, so ID 12 gives "12_Name" and "12_Description".
	/// </summary>
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";

	/// <summary>Achievement status (unitAchievement.Status): 1 reached, gift claimable; 2 gift claimed.</summary>
	public enum eStatus { None = 0, Completed = 1, Closed = 2 }

	public baseLocalMessage LocalizeName;
	public baseLocalMessage LocalizeDescription;

	public int ID;

	public int MaxValue;

	public E_OwnerKind GiftKind;
	public int GiftID;
	public int GiftValue;

	public bool Enable;
	public bool bDaily;

	public E_AchievementKind AchievementKind;
	public int RequestTypeID;
	public int RequestPreAchievementID;
	public string IconId;
	public string LevelId;

	public baseGift Gift;

	public string KeyName{
		get{
			return string.Format (LocalizeKeyName, ID);
		}
	}

	public string Name{
		get{
			return LocalizeName.GetMessage ();
		}
	}

	public string KeyDescription{
		get{
			return string.Format (LocalizeKeyDescription, ID);
		}
	}

	public string Description{
		get{
			return LocalizeDescription.GetMessage ();
		}
	}

	public void Init()
	{
		ID = 0;
		MaxValue = 0;
		GiftKind = E_OwnerKind.None;
		GiftID = 0;
		GiftValue = 0;
		Enable = false;

		bDaily = false;

		RequestTypeID = 0;
		RequestPreAchievementID = 0;
		IconId = string.Empty;
		LevelId = string.Empty;

		Gift.Init ();
		LocalizeName = new baseLocalMessage ();
		LocalizeDescription = new baseLocalMessage ();
	}
}

public class unitAchievement
{
	public baseAchievement Info = new baseAchievement();

	public int CurrentValue;

	public bool Gift;

	public int Status;

	public unitAchievement ()
	{
		
	}

	/// <summary>
	/// Replaces the data and resets all progress to zero or not claimed.
	/// </summary>
	public void SetData(baseAchievement inAchievement)
	{
		Info = inAchievement;
		CurrentValue = 0;
		Gift = false;
		Status = 0;
	}

    public void SetInfo(JSONObject _json)
	{
        Info = ManagerData.GameData.GetAchievement(_json["id"].IntNum);
        CurrentValue = _json["count"].IntNum;

		// Without a status field, Status and Gift keep their prior values. Status 2 sets Gift
		// true, and 0 or 1 sets it false.
		if (_json.HasField ("status")) {
            Status = _json["status"].IntNum;
			if (Status > 1) {
				Gift = true;
			} else {
				Gift = false;
			}
		}
	}

	public void LoadIconSprite(Action<Sprite> inCallback){
		LoadSprite(Info.IconId, inCallback);
	}

	public void LoadLevelSprite(Action<Sprite> inCallback){
		LoadSprite(Info.LevelId, inCallback);
	}

	private void LoadSprite(string inIconId, Action<Sprite> inCallback){
		if( string.IsNullOrEmpty( inIconId ) ) return;

		E_BundleKind iconKind = E_BundleKind.Icon_Achievement;

		// The first character picks the bundle; any other character keeps Icon_Achievement. The ID
		// must be non-empty, which the check above ensures.
		switch (inIconId.Substring(0,1)) {
		case "b": iconKind = E_BundleKind.Icon_Base; break;
        case "c": iconKind = E_BundleKind.Icon_Characters; break;
        case "e": iconKind = E_BundleKind.Icon_Equips;break;
        case "i": iconKind = E_BundleKind.Icon_Items; break;
        case "m": iconKind = E_BundleKind.Icon_Materials;break;
        case "o": iconKind = E_BundleKind.Icon_Others;break;
        case "s": iconKind = E_BundleKind.Icon_ShopItem; break;
		}

		// The text after the first "/" becomes the sprite name, so "i/potion" loads "potion" from
		// Icon_Items. A "/" at index 0 is not stripped.
		int tmpIndex = inIconId.IndexOf ("/");
		string spriteName = inIconId;
		if (tmpIndex > 0) {
			tmpIndex += 1;
			spriteName = inIconId.Substring (tmpIndex, inIconId.Length - tmpIndex);
		}
        ManagerBundle.GameBundle.GetSpriteAsync(spriteName, iconKind, inCallback);
    }

	/// <summary>
	/// Claimable achievements (status 1) get 2, claimed ones (status 2) get 0, and all others get
	/// 1.
	/// </summary>
	public int SortOrder{
		get{ 
			// Status 1達成、2完成、0其他
			if (Status == 1) {
				return 2;
			} else if (Status == 2) {
				return 0;
			}

			return 1;
		}
	}

    //----- BaseValue -----
	public int DataID
	{
		get {return Info.ID;}
	}

	public string Name
	{
        get { return Info.Name; }
	}

	public int MaxValue
	{
		get {return Info.MaxValue;}
	}

	public string Description
	{
		get {return Info.Description;}
	}

	public E_OwnerKind GiftKind
	{
		get {return Info.GiftKind;}
	}

	public int GiftID
	{
		get {return Info.GiftID;}
	}

	public int GiftValue
	{
		get {return Info.GiftValue;}
	}

	public bool bDaily
	{
		get { return Info.bDaily; }
	}

	public E_AchievementKind AchievementKind
	{
		get { return Info.AchievementKind; }
	}

	public int RequestTypeID
	{
		get {return Info.RequestTypeID;}
	}

	public int RequestPreAchievementID
	{
		get {return Info.RequestPreAchievementID;}
	}

    private static Dictionary<string, int> DefineDictionary = null;
}
