/*
 * Describes one good inside a shop product. ProductId and GoodId are not serialized, so the owning
 * product sets them after loading. They build the on-sale localization key. Clone copies every
 * field through SetData.
 */
using System;

[Serializable]
public class ShopGood
{
	public const string LocalizeKeyOnSaleInfo = "{0}_{1:00}_OnSaleInfo";

	public baseLocalMessage LocalizeOnSaleInfo;
	[NonSerialized]
	public int ProductId;
	[NonSerialized]
	public int GoodId;
	public int Id;
	public E_OwnerKind Kind;
	public string PictureId = string.Empty;
	public int Amount;
	public int OriginAmount;
	public EShopOnSaleType OnSale;
	public baseGift Gift = new baseGift();

	public string KeyOnSaleInfo
	{
		// For example, ProductId 12 and GoodId 3 give "12_03_OnSaleInfo", because GoodId is padded
		// to two digits.
		get { return string.Format(LocalizeKeyOnSaleInfo, ProductId, GoodId); }
	}

	public string OnSaleInfo
	{
		get { return LocalizeOnSaleInfo.GetMessage(); }
	}

	public void SetData(ShopGood inOther)
	{
		// ProductId and GoodId are skipped by serialization, so this copy is the only thing that
		// carries them across.
		ProductId = inOther.ProductId;
		GoodId = inOther.GoodId;
		Id = inOther.Id;
		Kind = inOther.Kind;
		PictureId = inOther.PictureId;
		Amount = inOther.Amount;
		OriginAmount = inOther.OriginAmount;
		OnSale = inOther.OnSale;
		Gift = inOther.Gift;
		LocalizeOnSaleInfo = inOther.LocalizeOnSaleInfo;
	}

	public ShopGood Clone()
	{
		ShopGood tData = new ShopGood();
		tData.SetData(this);
		return tData;
	}
}
