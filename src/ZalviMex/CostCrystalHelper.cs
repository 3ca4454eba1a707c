/*
 * Sends a supply-reload request for the given item ids. On success it logs the price paid to
 * analytics and stores the returned supply info. It then applies the new crystal balance and
 * reloaded items when those fields are present, shows a success message with the supply count, and
 * finally calls inCallback.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using Obrivel;

namespace ZalviMex
{
	public static class CostCrystalHelper
	{
		public static void BuyItemSupplyReload(List<int> inList,Action inCallback = null)
		{
			
			ManagerConnect.Item.SupplyReload(inList, (_value) =>
			{
				// On failure the method returns without calling inCallback. ServerCallbackCheck
				// receives the literal text "DoBuyBiscuit".
				if (!ManagerInfo.ServerCallbackCheck("DoBuyBiscuit", _value)) return;
				// The price is made positive, so a returned -30 logs 30, and a missing field logs
				// 0.
				int cost = _value.HasField("price") ? UnityEngine.Mathf.Abs(_value["price"].IntNum) : 0;
				Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.ShopCrystal.ToString(), eShopAction.ItemSupplyReload.ToString(), string.Empty, cost);
				
				ManagerSave.GameSave.SetItemSupplyInfo(_value);
				
				if (_value.HasField("crystal"))
				{
					ManagerSave.Player.PlayerCrystal = _value["crystal"].IntNum;
					// This log line reads price only when the field exists.
					UnityEngine.Debug.Log("Cost: " + (_value.HasField("price") ? _value["price"].IntNum : 0) + "\tNow: " + ManagerSave.Player.PlayerCrystal);
				}
				if (_value.HasField("list"))
				{
					ManagerSave.GameSave.SupplyReloadItem(_value["list"]);
				}
				
				// The message uses GetSupplyCount as read after the save updates above.
				string strMessage = string.Format(LocalizeManager.Instance.GetMessage("PrepareItemPanel_BuySupplySuccess"), ManagerSave.Player.GetSupplyCount);
				UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"), strMessage,null);
				
				if (inCallback != null)
					inCallback();
			});
		}
	}
}
