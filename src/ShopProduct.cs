/*
 * Describes one shop product loaded as data: its prices, goods, sale window, localized texts and
 * purchase limits. Localized text is read through baseLocalMessage fields, and the Key properties
 * build the matching keys from Id. SetData copies another product and clones each of its goods.
 * ReIndex and SetGoodProductId stamp every good with this product's Id and its list index.
 * Visibility starts in GetLimitedStatus, which picks a limit source by shop type. IapShow then
 * lets monthly subscriptions stay visible while they are still active.
 */
using System;
using System.Collections.Generic;
using Util;
using Iap;

[Serializable]
public class ShopProduct
{
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";
	public const string LocalizeKeyOnSaleInfo = "{0}_OnSaleInfo";
	public baseLocalMessage LocalizeName;
	public baseLocalMessage LocalizeDescription;
	public baseLocalMessage LocalizeOnSaleInfo;
	public EShopType ShopType;
	public int Id;
	public E_CostKind CostKind;
	public string PictureId = string.Empty;
	public EIapPlatform IapPlatform;
	public string IapProductId;
	public List<ShopGood> Goods = new List<ShopGood>();
	public bool Enable = false;
	public string StartTimeString = string.Empty;
	public string EndTimeString = string.Empty;
	public float OriginPrice = 0f;
	public float Price = 0f;
	public int OriginAmount = 0;
	public int Amount = 0;
	public EShopOnSaleType OnSale;
	public ETTCrystalType CrystalType;
	public bool LimitedSales = false;
	public int TicketId = 0;
	public int OriginTicketCount = 0;
	public int TicketCount = 0;
	public int SortOrder = 0;
	public EShopLimitedType LimitedType;
	public int LimitedCount = 0;
	public EIapProductType IapProductType;
	public string IapPicture;
	public int MonthlyDays;
	public int MonthlyId = 0;
	public int PresentIdGoogle = 0;
	public int PresentIdApple = 0;
	public int PresentIdMycard = 0;
	
	public string KeyName
	{
		// For example, Id 7 gives the key "7_Name". The same pattern is used for Description and
		// OnSaleInfo.
		get { return string.Format(LocalizeKeyName, Id); }
	}

	public string Name
	{
		get { return LocalizeName.GetMessage(); }
	}

	public string KeyDescription
	{
		get { return string.Format(LocalizeKeyDescription, Id); }
	}

	public string Description
	{
		get { return LocalizeDescription.GetMessage(); }
	}

	public string KeyOnSaleInfo
	{
		get { return string.Format(LocalizeKeyOnSaleInfo, Id); }
	}

	public string OnSaleInfo
	{
		get { return LocalizeOnSaleInfo.GetMessage(); }
	}

	public string DisplayPrice
	{
		get
		{
			// If the localized currency format is missing or empty, the price is shown bare. For
			// example, Price 4.99 with no format gives "4.99".
			string format = LocalizeManager.Instance.GetMessage("IapCurrencyFormat");
			if (string.IsNullOrEmpty(format))
			{
				format = "{0}";
			}
			return string.Format(format, Price);
		}
	}

	/// <summary>
	/// Gives each good this product's Id and its position in Goods. The key ShopGood.KeyOnSaleInfo
	/// builds depends on both values. A null Goods list is left untouched.
	/// </summary>
	public void ReIndex()
	{
		if (this.Goods == null)
		{
			return;
		}
		for (int i = 0; i < this.Goods.Count; i++)
		{
			ShopGood tGood = this.Goods[i];
			tGood.ProductId = this.Id;
			tGood.GoodId = i;
		}
	}

	/// <summary>
	/// The date is parsed from StartTimeString on every read, so changing the string changes the
	/// result at once.
	/// </summary>
	public DateTime StartTime
	{
		get { return DateTimeHelper.GetDateTime(StartTimeString); }
	}

	public DateTime EndTime
	{
		get { return DateTimeHelper.GetDateTime(EndTimeString); }
	}

	/// <summary>
	/// Resets the product to a disabled, zero-priced coin product with no goods. MonthlyDays starts
	/// at 30 and IapProductType starts at Crystal rather than a none value. The localized messages
	/// are replaced with new empty instances.
	/// </summary>
	public void Init(EShopType inShopType = EShopType.None)
	{
		ShopType = inShopType;
		Id = 0;
		CostKind = E_CostKind.Coin;
		PictureId = string.Empty;
		IapPlatform = EIapPlatform.None;
		IapProductId = string.Empty;
		Goods = new List<ShopGood>();
		Enable = false;
		StartTimeString = string.Empty;
		EndTimeString = string.Empty;
		OriginPrice = 0f;
		Price = 0f;
		OriginAmount = 0;
		Amount = 0;
		OnSale = EShopOnSaleType.None;
		LimitedSales = false;
		CrystalType = ETTCrystalType.None;
		TicketId = 0;
		OriginTicketCount = 0;
		TicketCount = 0;
		SortOrder = 0;
		LimitedType = EShopLimitedType.None;
		LimitedCount = 0;
		IapProductType = EIapProductType.Crystal;
		IapPicture = string.Empty;
		MonthlyDays = 30;
		MonthlyId = 0;
		PresentIdGoogle = 0;
		PresentIdApple = 0;
		PresentIdMycard = 0;
		LocalizeName = new baseLocalMessage();
		LocalizeOnSaleInfo = new baseLocalMessage();
		LocalizeDescription = new baseLocalMessage();
	}

	/// <summary>
	/// Does the same stamping as ReIndex: ProductId becomes Id and GoodId becomes the list index,
	/// so good 0 of product 5 gets the key "5_00_OnSaleInfo".
	/// </summary>
	public void SetGoodProductId()
	{
		if (Goods == null)
		{
			return;
		}
		for (int i = 0; i < Goods.Count; i++)
		{
			Goods[i].ProductId = Id;
			Goods[i].GoodId = i;
		}
	}

	public void SetData(ShopProduct inOther)
	{
		// A null source resets the product through Init, which also sets ShopType back to None.
		if (inOther == null)
		{
			this.Init();
			return;
		}
		ShopType = inOther.ShopType;
		Id = inOther.Id;
		CostKind = inOther.CostKind;
		PictureId = inOther.PictureId;
		IapPlatform = inOther.IapPlatform;
		IapProductId = inOther.IapProductId;
		Enable = inOther.Enable;
		StartTimeString = inOther.StartTimeString;
		EndTimeString = inOther.EndTimeString;
		OriginPrice = inOther.OriginPrice;
		Price = inOther.Price;
		OriginAmount = inOther.OriginAmount;
		Amount = inOther.Amount;
		OnSale = inOther.OnSale;
		LimitedSales = inOther.LimitedSales;
		TicketId = inOther.TicketId;
		OriginTicketCount = inOther.OriginTicketCount;
		TicketCount = inOther.TicketCount;
		SortOrder = inOther.SortOrder;
		LimitedType = inOther.LimitedType;
		LimitedCount = inOther.LimitedCount;
		IapProductType = inOther.IapProductType;
		IapPicture = inOther.IapPicture;
		MonthlyDays = inOther.MonthlyDays;
		MonthlyId = inOther.MonthlyId;
		PresentIdGoogle = inOther.PresentIdGoogle;
		PresentIdApple = inOther.PresentIdApple;
		PresentIdMycard = inOther.PresentIdMycard;
		// A new list holds clones, so changing these goods does not touch the source product's
		// goods. Each clone keeps the source GoodId and takes this product's Id.
		Goods = new List<ShopGood>();
		foreach (ShopGood tGood in inOther.Goods)
		{
			ShopGood tAddGood = tGood.Clone();
			tAddGood.ProductId = Id;
			Goods.Add(tAddGood);
		}
		LocalizeName = inOther.LocalizeName;
		LocalizeOnSaleInfo = inOther.LocalizeOnSaleInfo;
		LocalizeDescription = inOther.LocalizeDescription;
		CrystalType = inOther.CrystalType;
	}

	/// <summary>
	/// Decides whether an in-app product is offered. The buy limit is read first, then monthly
	/// products are allowed to bypass it.
	/// </summary>
	public bool IapShow()
	{
		var tStatus = GetLimitedStatus();
		return CheckCrystalLimited(tStatus);
	}

	/// <summary>
	/// For Monthly and HomeMonthly products, the product is still shown after the limit is reached
	/// when the player has the matching VIP entry and its expiry lies after now. Every other
	/// product type follows IsAllowBuy alone.
	/// </summary>
	protected bool CheckCrystalLimited(LimitedStatus inStatus)
	{
		var tNowTimestamp = DateTimeHelper.DateTimeNow;

		switch (IapProductType)
		{
			case EIapProductType.Monthly:
			case EIapProductType.HomeMonthly:
				var tMonthly = ManagerSave.Player.VipInfo.Datas.Find(x => x.id == MonthlyId);
				var tIsAllowMonthlyShow = (inStatus.IsAllowBuy || (tMonthly != null && tMonthly.GetExpiredTime() > tNowTimestamp));
				return tIsAllowMonthlyShow;
			default:
				return inStatus.IsAllowBuy;
		}
	}

	/// <summary>
	/// Character and Cosplay products are never limited. Crystal products take their limit from an
	/// activity keyed by CrystalType. Every other shop type uses the daily shop records.
	/// </summary>
	public LimitedStatus GetLimitedStatus()
	{
		switch (ShopType)
		{
			case EShopType.Character:
			case EShopType.Cosplay:
				return new LimitedStatus
				{
					BuyCount = 0,
					LimitedCount = 0,
					IsLimitedType = false,
				};
			case EShopType.Crystal:
				return CheckCrystalLimited();
			default:
				return CheckDefaultLimited();
		}
	}

	/// <summary>
	/// The product counts as limited only when its CrystalType has an activity of type Limited. The
	/// activity Amount becomes the cap. The recorded purchase value is clamped into the range 0 to
	/// the cap. For example, a cap of 3 and a recorded value of 5 give BuyCount 3, so IsAllowBuy is
	/// false.
	/// </summary>
	protected LimitedStatus CheckCrystalLimited()
	{
		var tStatus = new LimitedStatus
		{
			BuyCount = 0,
			LimitedCount = 0,
			IsLimitedType = false,
		};
		var tActivity = ManagerData.GameData.GetActivity(this.CrystalType);
		if (tActivity == null || tActivity.ActivityType != ActivityType.Limited)
		{
			return tStatus;
		}
		tStatus.LimitedCount = tActivity.Amount;
		tStatus.IsLimitedType = true;
		var tActivityRec = ManagerSave.Player.ActivityRecords.Datas.Find(x => x.Info != null && x.Info.CrystalType == this.CrystalType);
		if (tActivityRec == null)
		{
			return tStatus;
		}
		tStatus.BuyCount = UnityEngine.Mathf.Clamp(tActivityRec.Value, 0, tStatus.LimitedCount);
		return tStatus;
	}

	/// <summary>
	/// Only the Day limit type reads purchases, through the player's valid shop record for this Id.
	/// With no record, BuyCount is 0, so IsAllowBuy holds whatever the limit is.
	/// </summary>
	protected LimitedStatus CheckDefaultLimited()
	{
		switch (LimitedType)
		{
			case EShopLimitedType.Day:
				var tShopRec = ManagerSave.Player.GetValidShopRecord(this.Id);
				return new LimitedStatus
				{
					BuyCount = tShopRec == null ? 0 : tShopRec.count,
					LimitedCount = this.LimitedCount,
					IsLimitedType = true,
				};
			default:
				return new LimitedStatus
				{
					BuyCount = 0,
					LimitedCount = 0,
					IsLimitedType = false,
				};
		}
	}

	/// <summary>
	/// MyCard, GDTW and GDHK all share PresentIdMycard. Any platform not listed here falls back to
	/// the Google id.
	/// </summary>
	public int GetPresentId(EIapPlatform inPlatform)
	{
		switch (inPlatform)
		{
			case EIapPlatform.Google:
				return PresentIdGoogle;
			case EIapPlatform.Apple:
				return PresentIdApple;
			case EIapPlatform.MyCard:
			case EIapPlatform.GDTW:
			case EIapPlatform.GDHK:
				return PresentIdMycard;
			default:
				return PresentIdGoogle;
		}
	}
}
