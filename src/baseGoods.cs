/*
 * Defines plain data records for shop goods and for shops that hold lists of them. Each record has
 * an Init that resets every field to an empty or zero value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct baseGoods 
{
	public int ID;
	public E_ShopGoods GoodKind;
	public int GoodsValue; 
	public string AndroidKey;
	public string IphoneKey;
	public int Price;
	public int OnSale;
	public bool Enable;
	
	public void Init ()
	{
		ID = 0;
		GoodKind = E_ShopGoods.None;
		GoodsValue = 0;
		AndroidKey = string.Empty;
		IphoneKey = string.Empty;
		Price = 0;
		OnSale = 0;
		Enable = false;
	}
}

[Serializable]
public struct baseShop 
{
	public int ID;
	public string Name;
	public List<baseGoods> Goods;
	public bool Enable;
	
	public void Init ()
	{
		ID = 0;
		Name = string.Empty;
		// Init gives Goods a fresh empty list, so a shop reset this way can take new goods without
		// a null check.
		Goods = new List<baseGoods>();
		Enable = false;
	}
}

public class unitShop
{
}
