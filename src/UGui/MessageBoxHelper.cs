/*
 * Static wrappers that fetch localized text and show it through MessageBox, passing the player's
 * choice back through callbacks. Some check player state first: the crystal balance, or whether a
 * ticket can be bought and is under its buy limit. The ticket path can go on to send a purchase
 * request.
 */
using System;
using ZalviMex;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using Util;
using UnityEngine;
using UnityEngine.Purchasing;

namespace UGui
{
	public static class MessageBoxHelper
	{
		public static void ShowWorking(Action inCallback = null)
		{
			MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"), LocalizeManager.Instance.GetMessage("MessageBox_Working"), inCallback);
		}

		/// <summary> 結晶不足訊息彈窗 (AutoCheck等) </summary>
		public static void CrystalNotEnougth(bool bAskToShop = false, Action inCallback = null)
		{
			// When true, SystemSwitchHelper asks the player whether to open the crystal shop page.
			// Otherwise a plain notice is shown.
			if (bAskToShop)
			{
				SystemSwitchHelper.AskShowShopPanel("Connect_NoCrystalAndAsk", ShopPanel.EShopPage.Crystal, inCallback);
			}
			else
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Connect_NoCrystal"), inCallback);
			}
		}

		/// <summary> 顯示維護中訊息 </summary>
		/// <param name="inJson">伺服器回傳的Json，如有description欄位則使用該訊息做顯示，無或不為有效值則做描述。</param>
		public static void ShowMaintains(JSONObject inJson, Action inCallback = null)
		{
			string strDefault = LocalizeManager.Instance.GetMessage( "System_ServerMaintenance" );
			
			// Only the field's presence is checked. Whatever GetStrValue returns replaces the
			// default text, even an empty value.
			if ( inJson.HasField( "description" ) )
			{
				strDefault = inJson.GetStrValue( "description" );
			}
			
			MessageBox.ShowMessage( LocalizeManager.Instance.GetMessage("System_ServerNotification"), strDefault, inCallback);
		}

		/// <summary> 參數為文字(一個{0})、結晶數量   彈跳詢問視窗，確認才會呼叫Callback </summary>
		/// <param name="strEnougth"> 結晶足夠的文字 </param>
		/// <param name="strNotEnougth"> 結晶不足的文字 </param>
		/// <param name="inCrystal"> inCrystal的結晶數量 </param>
		/// <param name="callback"> 按確認後呼叫Callback </param>
		public static void ShowCrystalConfirm(string strEnougth, string strNotEnougth, int inCrystal, Action<bool> callback)
		{
			// The comparison is strict, so holding exactly inCrystal (for example 100 against 100)
			// takes the confirm branch. The not-enough branch always reports false once the
			// message is closed.
			if (ManagerSave.Player.PlayerCrystal < inCrystal)
			{
				MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"), 
					LocalizeManager.Instance.GetMessage(strNotEnougth),
					()=>callback.Invoke(false));
			}
			else
			{
				// strEnougth is a localization key whose text holds {0}, which is filled with the
				// cost, for example 50.
				string strCost = string.Format(LocalizeManager.Instance.GetMessage(strEnougth), inCrystal);
				MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), strCost, callback,
					new PlayerHaveUI.OwnerKindParam() {Kind = E_OwnerKind.Crystal});
			}
		}
		
		///<summary> 詢問是否購入食物票 </summary>
		public static void  ShowTicketNotEnougth(int inTicketId, Action<bool> inCallback)
		{
			// myTicket is null when the player has no record of this ticket. myData is used
			// without a null check.
			unitTicket myTicket = ManagerSave.Player.FindTicket(inTicketId);
			baseTicket myData = ManagerData.GameData.GetTicket(inTicketId);
			string strMsg = string.Empty;
			// The checks run in order: not buyable, then over the buy limit, then the purchase
			// offer. Each early branch reports false and returns.
			if (!myData.CanBuy)
			{
				strMsg = string.Format(LocalizeManager.Instance.GetMessage("Message_TicketCantBuy"), myData.Name, myData.PriceName, myData.FirstBuyPrice);
				MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),strMsg, () =>
				{
					inCallback.Invoke(false);
				});
				return;
			}

			bool eOverBuyLimit = myTicket != null && myTicket.IsOverBuyLimit;
			if (eOverBuyLimit)
			{
				strMsg = string.Format(LocalizeManager.Instance.GetMessage( "Message_TicketBuyLimit" ), myTicket.Name );
				MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation") ,strMsg, () => inCallback.Invoke(false));
				return;
			}

			// With no owned record, the first-buy price is used. Otherwise the ticket's current
			// price is used, and that same value is sent to the server.
			int useCrystal = myTicket == null ? myData.FirstBuyPrice : myTicket.NowPrice;
			
			strMsg = string.Format(LocalizeManager.Instance.GetMessage("Message_TicketNotEnougth"), myData.Name, myData.PriceName, useCrystal);
			MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), strMsg, (ret)=>
			{
				if (ret)
				{
					// inCallback receives the server's success flag, and the response body is
					// ignored.
					ManagerConnect.Shop.RequestBuyTicket( inTicketId, useCrystal, (bSuccess, response) =>
					{
						inCallback.Invoke(bSuccess);
					});
				}
				else
				{
					inCallback.Invoke(false);
				}
			}, new PlayerHaveUI.OwnerKindParam(myData.PriceType));
		}
		
		/// <summary> 顯示Server回覆的ErrorCode 對應的文字 </summary>
		public static void ShowServerErrorCode(int inCode, Action callback =null)
		{
			// For example, code 404 looks up "Server_404". If that key has no text, the message
			// becomes "Error code 404".
			string strKey = "Server_" + inCode;
			string callbackMsg = LocalizeManager.Instance.GetMessage(strKey);
			if (string.IsNullOrEmpty(callbackMsg))
			{
				callbackMsg = "Error code " + inCode;
			}

			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, callbackMsg, callback);
		}

		/// <summary> 顯示本地化訊息 </summary>
		public static void ShowLocalizeMessage(MessageBox.E_MessageBoxTitle inType, string inLocalize,
			Action callback = null)
		{
			string callbackMsg = LocalizeManager.Instance.GetMessage(inLocalize);

			MessageBox.ShowMessage(inType, callbackMsg, callback);
		}
	}
}
