/*
 * Defines a shop item's static data and a player-owned instance of it. baseShopItem holds prices,
 * effects, icons, effects art and notification keys, and builds its localization keys from ID.
 * unitShopItem copies a baseShopItem out of game data by id and adds the server's UUID and count.
 * It exposes most static fields as read-only properties. Because baseShopItem is a struct, Info
 * holds its own copy of the game data entry.
 */
using System;

[Serializable]
public struct baseShopItem 
{
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";
	public baseLocalMessage LocalizeName;
	public baseLocalMessage LocalizeDescription;
	public int ID;
	public E_ShopItem ShopKind;
	public int ShopTime;
	public int ShopValue;
	public string IconID;
	public string PictureID;
	public string PlacePictureId;
	public int CrystalPrice;
	public int Price;
	public int RechargeCoin;
	public bool Enable;
	
	public E_ShopItemEffect EffectKind;
	public int EffectValue;

	public string IdleIcon;
	public string WorkingIcon;
	public string CollectIcon;
	
	public string ObjectWorkingFx;
	public string ObjectCollectFx;

	public string IconWorkingFx;
	public string IconCollectFx;

	public bool UseNotification;
	public string NotificationTitleKey;
	public string NotificationMessageKey;

	/// <summary>
	/// For example, ID 15 gives "15_Name". KeyDescription follows the same pattern with
	/// "_Description".
	/// </summary>
	public string KeyName
	{
		get { return string.Format(LocalizeKeyName, ID); }
	}

	public string Name
	{
		get { return LocalizeName.GetMessage(); }
	}

	public string KeyDescription
	{
		get { return string.Format(LocalizeKeyDescription, ID); }
	}

	public string Description
	{
		get { return LocalizeDescription.GetMessage(); }
	}

	/// <summary>
	/// Every effect kind except ExpRate counts as collectable.
	/// </summary>
	public bool IsCollectable
	{
		get { return EffectKind != E_ShopItemEffect.ExpRate; }
	}

	/// <summary>
	/// The localized messages are replaced with new empty instances. Every string field is set to
	/// empty, not left null.
	/// </summary>
	public void Init ()
	{
		ID = 0;
		ShopKind = E_ShopItem.None;
		ShopTime = 0;
		ShopValue = 0;
		IconID = string.Empty;
		PictureID = string.Empty;
		CrystalPrice = 0;
		Price = 0;
		EffectKind = E_ShopItemEffect.None;
		EffectValue = 0;
		Enable = false;
		ObjectWorkingFx = string.Empty;
		ObjectCollectFx = string.Empty;
		IconWorkingFx = string.Empty;
		IconCollectFx = string.Empty;
		IdleIcon = string.Empty;
		WorkingIcon = string.Empty;
		CollectIcon = string.Empty;
		PlacePictureId = string.Empty;
		RechargeCoin = 0;
		UseNotification = false;
		NotificationTitleKey = string.Empty;
		NotificationMessageKey = string.Empty;
		LocalizeName = new baseLocalMessage();
		LocalizeDescription = new baseLocalMessage();
	}

	/// <summary>
	/// The localized title template is formatted with the item's localized Name as its first
	/// argument. NotificationMessage works the same way with its own key.
	/// </summary>
	public string NotificationTitle
	{
		get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationTitleKey), Name); }
	}

	public string NotificationMessage
	{
		get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationMessageKey), Name); }
	}
}
public class unitShopItem 
{
	#region Unit data
	public const string UiIconPath = "icons/others/";
	public string UUID;
	public int Count;
	public baseShopItem Info = new baseShopItem();
	#endregion

	public unitShopItem()
	{
	}
	
	public void SetInfo(int _dataID)
	{
		// Only the static data is replaced. UUID and Count keep their current values.
		Info = ManagerData.GameData.GetShopItem(_dataID);
	}
	
	public void SetData(ZalviMex.NetworkData.ShopItemData inData)
	{
		Info = ManagerData.GameData.GetShopItem(inData.shopitem_id);
		UUID = inData.shopitem_uuid;
		// CountDiff is computed before Count is overwritten, so the order of these two lines
		// matters. For example, a held Count of 2 and a server count of 5 give a CountDiff of 3.
		inData.CountDiff = inData.shopitem_count - Count;
		Count = inData.shopitem_count;
	}

	#region Property
	public int DataID
	{
		get { return Info.ID;}
	}

	public string Name
	{
		get { return Info.Name;}
	}
	
	public string Description
	{
		get { return Info.Description;}
	}
	
	public string Picture
	{
		get { return Info.PictureID;}
	}
	
	public string Icon
	{
		get { return Info.IconID;}
	}
	
	public E_ShopItem ShopKind
	{
		get { return Info.ShopKind;}
	}
	
	public int ShopTime
	{
		get { return Info.ShopTime;}
	}
	
	public int ShopValue
	{
		get { return Info.ShopValue;}
	}

	public int CrystalPrice
	{
		get { return Info.CrystalPrice; }
	}
	
	public int Price
	{
		get { return Info.Price;}
	}
	
	public bool Enable
	{
		get { return Info.Enable;}
	}
	
	public E_ShopItemEffect EffectKind
	{
		get { return Info.EffectKind;}
	}
	
	public int EffectValue
	{
		get { return Info.EffectValue;}
	}

	/// <summary>
	/// The enum values are exposed as integers, for use as sort keys by kind and by effect.
	/// </summary>
	public int SortShopItemKind
	{
		get { return (int)ShopKind; }
	}

	public int SortShopItemEffect
	{
		get { return (int)EffectKind; }
	}

	public bool IsInToySlot
	{
		// A slot id above -1 means the item with this UUID is placed in a toy slot.
		get { return ManagerSave.Player.InteractiveData.GetToySlotId(UUID) > -1; }
	}
	#endregion
}
