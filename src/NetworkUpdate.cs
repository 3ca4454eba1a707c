/*
 * Applies server-reported holdings to the saved player state in ManagerSave.Player. The list
 * overload hands each Take to the single overload, which picks a handler by OwnerKind. Item,
 * material and shop item handlers look up the held entry and either remove it or overwrite its
 * count. Coin, crystal and creative point handlers overwrite the player total. surplusNum is
 * always written as the new absolute value, never added.
 */
using System.Collections.Generic;
using ZalviMex.NetworkData;
public class NetworkUpdate
{
	/// <summary>
	/// Null or empty lists are ignored; null elements are skipped by the single overload.
	/// </summary>
	public static void TakeUpdate(List<ZalviMex.NetworkData.Take> inTakes)
	{
		if (inTakes == null || inTakes.Count == 0)
			return;
		foreach (ZalviMex.NetworkData.Take take in inTakes)
		{
			TakeUpdate(take);
		}
	}

	public static void TakeUpdate(Take inTake)
	{
		if (inTake == null)
			return;
		// Owner kinds without a case here leave the player state unchanged.
		switch (inTake.OwnerKind)
		{
			case E_OwnerKind.Item:
				TakeUpdateItem(inTake);
				break;
			case E_OwnerKind.Material:
				TakeUpdateMaterial(inTake);
				break;
			case E_OwnerKind.Coin:
				TakeUpdateCoin(inTake);
				break;
			case E_OwnerKind.Crystal:
				TakeUpdateCrystal(inTake);
				break;
			case E_OwnerKind.CreativePoint:
				TakeUpdateCP(inTake);
				break;
			case E_OwnerKind.ShopItem:
				TakeUpdateShopItem(inTake);
				break;
		}
	}

	public static void TakeUpdateItem(Take inTake)
	{
		unitItem item = ManagerSave.Player.FindItem(inTake.id);
		if(item == null)
			return;
		// A zero or negative remaining count drops the entry, e.g. surplusNum 0 removes it while 5
		// sets OwnerCount to 5; an id the player does not hold is ignored.
		if(inTake.surplusNum <= 0)
			ManagerSave.Player.Items.Remove(item);
		else
			item.OwnerCount = inTake.surplusNum;
	}

	public static void TakeUpdateMaterial(Take inTake)
	{
		unitMaterial m = ManagerSave.Player.FindMaterial(inTake.id);
		if(m == null)
			return;
		if(inTake.surplusNum <= 0)
			ManagerSave.Player.Materials.Remove(m);
		else
			m.Count = inTake.surplusNum;	
	}

	public static void TakeUpdateShopItem(Take inTake)
	{
		// Shop items are matched by uuid, unlike items and materials, which use id.
		unitShopItem m = ManagerSave.Player.FindShopItem(inTake.uuid);
		if(m == null)
			return;
		if(inTake.surplusNum <= 0)
			ManagerSave.Player.ShopItems.Remove(m);
		else
			m.Count = inTake.surplusNum;		
	}

	public static void TakeUpdateCoin(Take inTake)
	{
		ManagerSave.Player.PlayerCoin = inTake.surplusNum;
	}

	public static void TakeUpdateCrystal(Take inTake)
	{
		ManagerSave.Player.PlayerCrystal = inTake.surplusNum;
	}

	public static void TakeUpdateCP(Take inTake)
	{
		ManagerSave.Player.PlayerCreative = inTake.surplusNum;
	}
}
