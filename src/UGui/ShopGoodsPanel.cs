/*
 * Shows the purchase popup for ordinary shop goods bought with in-game currency or tickets.
 * Refresh copies the price and cost icons from the shop icon and shows either the multi-good list
 * or the single good view. RefreshLimitedCount runs last and sets the buy button from the shop
 * type and the daily limit. A successful buy stores the reward and closes the panel. AfterClose
 * then shows the reward panel, which chains to the bonding panel, and calls the close callback
 * with whether a reward was received.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
	/// <summary>
	/// 상점 일반 굿즈 구매 팝업.
	/// </summary>
	public class ShopGoodsPanel : BaseUiPanel
	{
		public const string	Name = "UGuiPrefabs/ShopGoodsPanel";
		
		// 인스펙터.
		public Text TextPlayerHave;
		public Text TextPrice;
        public TextColor TextColorPrice;

		public EnumIcon IconPlayerHave;
		public EnumIcon IconPrice;

		public ShopGoodIconList IconList;
		public Button ButtonBuy;
		public Button ButtonCancel;

		public Text TitleText;
		public ShopGoodIcon SingleGoodIcon;
		public Text TextLimited;

		// 닫기 콜백.
		private Action<bool> _closeCallback;

		// 프로퍼티.
		public ShopProduct Data
		{
			get;
			protected set;
		}

		public RewardData Reward
		{
			get;
			protected set;
		}

		// 팝업 정보 갱신.
		public void Refresh(ShopProductIcon inProductIcon, Action<bool> inCloseCallback)
		{
			// Google Analytics.
			GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString(),
															eShopAction.ShopGoodsView.ToString(),
															inProductIcon.Data.Name, 1);

			Data = inProductIcon.Data;
			_closeCallback = inCloseCallback;

			Reward = null;

			CostUI costUi = inProductIcon.CostUi;

			// RefreshLimitedCount runs at the end of Refresh and sets ButtonBuy again in every
			// branch, so its result is the state that remains.
			UIHelper.SetInteractable(ButtonBuy, costUi.IsEnough);
			UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", costUi.PlayerHaveCount));
			UIHelper.SetText(TextPrice, string.Format("{0:N0}", costUi.CostCount));
			UIHelper.SetForceColor(TextColorPrice, !inProductIcon.CostUi.IsEnough);
			
			if (costUi.UseTicket)
			{
				ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPlayerHave.MyImage);
				ManagerBundle.GameBundle.GetSpriteAsync(costUi.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPrice.MyImage);
			}
			else
			{
				UIHelper.SetEnum(IconPlayerHave, (int)costUi.Param.OriginCostKind);
				UIHelper.SetEnum(IconPrice, (int)costUi.Param.OriginCostKind);
			}

			UIHelper.SetText(TitleText, Data.Name);
			// A single good uses SingleGoodIcon and more than one use IconList. With no goods,
			// both stay hidden.
			UIHelper.SetActive(IconList, (Data.Goods.Count > 1));
			UIHelper.SetActive(SingleGoodIcon, (Data.Goods.Count == 1));

			if (Data.Goods.Count > 1)
			{
				IconList.Refresh(Data);
			}
			else if (Data.Goods.Count == 1)
			{
				SingleGoodIcon.Refresh(Data.Goods[0]);
			}
			
			RefreshLimitedCount();
		}

		// 제한 갯수 갱신.
		protected void RefreshLimitedCount()
		{
			// Crystal, Character and Cosplay shops never show a limit. Other shops show one only
			// for daily limits.
			switch(Data.ShopType)
			{

			case EShopType.Crystal:		// 크리스탈 구매.
			case EShopType.Character:	// 캐릭터 뽑기.
			case EShopType.Cosplay:		// 코스튬 뽑기.
				UIHelper.SetActive(TextLimited, false);
				UIHelper.SetInteractable(ButtonBuy, true);
				break;

			default:
				switch (Data.LimitedType)
				{
				case EShopLimitedType.Day:
					{
						UIHelper.SetActive(TextLimited, true);

						ShopRecord shopRecord = ManagerSave.Player.GetValidShopRecord(Data.Id);
						int limitedCount = Data.LimitedCount;

						if (shopRecord != null)
						{
							// This is the count left for today. For example, a limit of 5 with 7
							// recorded buys clamps to 0, which colors the text and disables
							// buying.
							limitedCount = Mathf.Clamp(Data.LimitedCount - shopRecord.count, 0, Data.LimitedCount);
						}

						// The message key is built from the limit type's number, so each limit
						// type needs its own ShopLimited_ entry.
						string format = LocalizeManager.Instance.GetMessage("ShopLimited_" + (int)Data.LimitedType);

						UIHelper.SetText(TextLimited, string.Format(format, limitedCount, Data.LimitedCount));
						UIHelper.SetForceColor(TextLimited, (limitedCount <= 0));
						UIHelper.SetInteractable(ButtonBuy, (limitedCount > 0));
					}
					break;

				default:
					UIHelper.SetActive(TextLimited, false);
					UIHelper.SetInteractable(ButtonBuy, true);
					break;
				}
				break;
			}
		}
		
		// 버튼 클릭.
		// 구매.
		public void OnButtonBuyClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			ManagerConnect.Shop.RequestShopBuy(Data, (result, response) =>
				{
					if (result)
					{
						Reward = response.reward;
					}

					DoClosePanel();
				});
		}

		// 취소.
		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			DoClosePanel();
		}

		// 닫기.
		public void DoClosePanel()
		{
			ClosePanel();
		}

		// 창 닫혔을 때.
		public override void AfterClose()
		{
			// Reward is set only by a successful buy, so a cancel or a failure skips the reward
			// panel and reports false.
			if (Reward != null)
			{
				RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
				panel.Refresh(Reward,
					() =>
					{
						// 팩 조각이 포함되어 있을 경우 팩 조각 이펙트 보여주기 위해 올려놓은 것.
						var bondingInfo = AlbumHelper.CreateBondingInfo(Reward);
						AlbumHelper.ShowBondingActivePanel(bondingInfo);
					});
			}

			if (_closeCallback != null)
			{
				_closeCallback(Reward != null);
			}

			_closeCallback = null;
		}
	}
}
