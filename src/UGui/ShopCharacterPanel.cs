/*
 * Shows the purchase popup for a character product and, after a successful buy, plays the pet
 * joining scene. Refresh takes the product and cost from a shop icon, fills in the prices and cost
 * icons, and builds a unitCharacter from the first good's ID. The buy button is enabled only when
 * the cost is covered and the player does not already own that character. The buy request stores
 * the reward and a flag, then closes the panel. AfterClose reads the flag to show PetIsComing,
 * followed by the bonding panel built from the reward.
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
	/// 캐릭터 구매 팝업.
	/// </summary>
	public class ShopCharacterPanel : BaseUiPanel
	{
		public const string	Name = "UGuiPrefabs/ShopCharacterPanel";
		
		// 인스펙터.
		public CharacterDetailFrame CharacterDetail;

		public Image ImageCharacter;
		public Image ImageName;

		public Text TextPlayerHave;
		public EnumIcon IconPlayerHave;

		public Text TextPrice;
		public EnumIcon IconPrice;
        public TextColor TextColorPrice;

		// 펫 합류 대사를 보여줘야 하는지 여부.
		private bool _showPetIsComing = false;

		// 닫기 콜백.
		private Action<bool> _closeCallback;


		// 버튼.
		public Button ButtonBuy;

		// 선물 UI 묶음.
		public ShopPresentUI PresentUi;

        #region 프로퍼티

        public ShopProduct Data
		{
			get;
			protected set;
		}

		public unitCharacter Character
		{
			get;
			protected set;
		}

		public RewardData Reward
		{
			get;
			protected set;
		}

		#endregion // 프로퍼티

		// 팝업 정보 갱신.
		public void Refresh(ShopProductIcon inProductIcon, Action<bool> inCloseCallback)
		{
			// Google Analytics.
			GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Shop.ToString(),
															eShopAction.ShopCharacterView.ToString(),
															inProductIcon.Data.Name, 1);

			Data = inProductIcon.Data;

			// Cleared here so that DoClosePanel reports false unless a later buy returns a reward.
			Reward = null;

			_closeCallback = inCloseCallback;

			// 갱신.
			_showPetIsComing = false;
			// A null product, or one with no goods, stops here once the reward, callback and flag
			// have been reset.
			if (Data == null || Data.Goods.Count == 0)
			{
				return;
			}

			if (PresentUi != null)
			{
				PresentUi.Refresh(Data);
			}
			
			bool isHave = (ManagerSave.Player.FindCharacter(Data.Goods[0].Id) != null);
			CostUI costUi = inProductIcon.CostUi;
			
			UIHelper.SetInteractable(ButtonBuy, (costUi.IsEnough && isHave == false));
			UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", costUi.PlayerHaveCount));
			UIHelper.SetText(TextPrice, string.Format("{0:N0}", costUi.CostCount));
			UIHelper.SetForceColor(TextColorPrice, !inProductIcon.CostUi.IsEnough);

			// Ticket costs load the ticket's sprite into both icons. Other costs pick the icon by
			// the original cost kind.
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

			Character = new unitCharacter();
			Character.SetData(Data.Goods[0].Id);

			ManagerBundle.GameBundle.GetSpriteAsync(Character.Picture, E_BundleKind.Characters, ImageCharacter);
			ManagerBundle.GameBundle.GetSpriteAsync(Character.ArtName, E_BundleKind.ArtNickName, ImageName);
			
			if (CharacterDetail != null)
			{
				CharacterDetail.Refresh(Data.Goods[0].Id);
			}
		}

		// 버튼 클릭.
		public void OnButtonBuyClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			ManagerConnect.Shop.RequestShopBuy(Data, (result, response) =>
				{
					_showPetIsComing = result;

					if (result)
					{
						Reward = response.reward;
					}

					DoClosePanel();
				});
		}

		public void OnButtonCancelClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			DoClosePanel();
		}

		// 닫기.
		public void DoClosePanel()
		{
			ClosePanel();

			if (_closeCallback != null)
			{
				// Reports true only when a buy stored a reward. The callback is dropped after one
				// call.
				_closeCallback(Reward != null);
			}

			_closeCallback = null;
		}

		// 창 닫혔을 때.
		public override void AfterClose()
		{
			// Runs after the panel has closed. Nothing more is shown after a cancel or a failed
			// buy, because both leave the flag false.
			if (Character == null || _showPetIsComing == false)
			{
				return;
			}

			// 펫 합류 연출.
			PetIsComing dlg = CanvasControl.Instance.ShowPanel<PetIsComing>("UGuiPrefabs/PetIsComing");
			
			dlg.Refresh(Character, () =>
				{
					var bondingInfo = AlbumHelper.CreateBondingInfo(Reward);
					
					AlbumHelper.ShowBondingActivePanel(bondingInfo);
				});
		}
	}
}
