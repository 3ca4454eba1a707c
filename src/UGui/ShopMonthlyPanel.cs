/*
 * Shows the popup for store in-app products, including monthly subscriptions whose daily rewards
 * are claimed here. Refresh closes the panel at once for products outside the Google and Apple
 * platforms, when the IAP agent is not initialized, or when the store product is missing or
 * unavailable. Monthly products with no active subscription, and all other products, show the
 * picture and buy view. An active subscription instead shows the reward list, the claim button and
 * the expiry date. Buying goes through IapManager and closes when done, and claiming closes after
 * the server replies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Iap;
using Obrivel;
using ZalviMex;

namespace UGui
{
	/// <summary>
	/// 월정액 및 인앱 상품 구매 팝업.
	/// </summary>
	public class ShopMonthlyPanel : BaseUiPanel
	{
		public const string	Name = "UGuiPrefabs/ShopMonthlyPanel";
		
		// 인스펙터.
		public Text TextName;
		public Image ImageIapPicture;
		public Text TextDescription;
		public Text TextExpired;
		public Text TextBuy;
		public Button ButtonBuy;
		public Button ButtonReceive;
		public EnumText EnumReceive;

		public ShopGoodIconList IconList;

		public Image ImageIapCheck;
		public Toggle ToggleTodayOff;
		
		public Text TextLimit;

		public GameObject BuyPanel;
		public GameObject ReceivePanel;
		
		public Button ButtonBuyPanelClose;
		public Button ButtonReceivePanelClose;


		bool bShopBGMMute;
		
		// 팝업 정보.
		public ShopProduct Data
		{
			get;
			protected set;
		}

		public Product IapProduct
		{
			get;
			protected set;
		}

		// 팝업 정보 갱신.
		public void Refresh(ShopProduct inProduct, bool inShowTodayOff = false)
		{
			Data = inProduct;

			UIHelper.SetActive(ImageIapCheck, false);

			if (Data.IapPlatform != EIapPlatform.Google &&
				Data.IapPlatform != EIapPlatform.Apple)
			{
				ClosePanel();
				return;
			}

			IapManager iap = Util.FrameworkManager.GetFramework<IapManager>();

			if (iap.IapAgent.IsInitialized == false)
			{
				ClosePanel();
				return;
			}

			// Without a StoreController this product check is skipped and IapProduct keeps its
			// previous value.
			if (iap.IapAgent.StoreController != null)
			{
				IapProduct = iap.IapAgent.StoreController.products.WithID(Data.IapProductId);
				if (IapProduct == null || IapProduct.availableToPurchase == false)
				{
					ClosePanel();
					return;
				}
			}

			UIHelper.SetText(TextDescription, Data.Description);
			UIHelper.SetText(TextName, Data.Name);
			UIHelper.SetText(TextBuy, Data.DisplayPrice);

			// The limit text is always filled in, but it is shown only for limited products.
			LimitedStatus limitedStatus = Data.GetLimitedStatus();
			bool bActiveImageIap = false;

			UIHelper.SetActive(TextLimit, limitedStatus.IsLimitedType);
			UIHelper.SetText(TextLimit,
			                 string.Format(LocalizeManager.Instance.GetMessage("IapLimited"),
			                               limitedStatus.AllowBuyCount,
			                               limitedStatus.LimitedCount));

			// Both monthly types look up the player's VIP entry whose id matches MonthlyId.
			if (Data.IapProductType == EIapProductType.HomeMonthly || Data.IapProductType == EIapProductType.Monthly)
			{
				DateTime nowTime = Util.DateTimeHelper.DateTimeNow;
				VipData vipData = ManagerSave.Player.VipInfo.Datas.Find(x => x.id == Data.MonthlyId);

				UIHelper.SetActive(ToggleTodayOff, false);

				string textExpireFormat = LocalizeManager.Instance.GetMessage("IAP_MONTHLY_EXPIRE");

				// No VIP entry, or an expiry earlier than now, counts as not subscribed, so buying
				// is offered like a one-time purchase.
				if (vipData == null ||
				    vipData.GetExpiredTime() < nowTime)
				{
					bActiveImageIap = true;

					ManagerBundle.GameBundle.GetSpriteAsync(Data.IapPicture, E_BundleKind.IapPicture, ImageIapPicture);

					// 정산 안 됨 -> 매일 받는 것 -> 1회 구매.
					// 이미지 그대로.
					UIHelper.SetActive(ImageIapPicture, true);

					UIHelper.SetInteractable(ButtonBuy, (limitedStatus.IsLimitedType == false || limitedStatus.IsAllowBuy));

					// 받기 업쑴.
					UIHelper.SetActive(ButtonReceive, false);
					UIHelper.SetActive(IconList, false);

					// 남은 시간 텍스트 X.
					UIHelper.SetActive(TextExpired, false);
				}
				else
				{
					// 정산 월정액.
					UIHelper.SetActive(ButtonReceive, true);
					bool result = ManagerSave.Player.VipInfo.IsAllowReceive(Data);
					UIHelper.SetInteractable(ButtonReceive, result);

					// Enum index 0 marks a claim that is allowed, and 1 one that is not.
					UIHelper.SetEnum(EnumReceive, (result ? 0 : 1));

					// 아이콘 리스트.
					UIHelper.SetActive(IconList, true);

					// 이미지 없음.
					UIHelper.SetActive(ImageIapPicture, false);

					// 남은 시간 텍스트 O.
					UIHelper.SetActive(TextExpired, true);

					// 보상 리스트 갱신.
					DateTime expiredTime = vipData.GetExpiredTime();
					IconList.Refresh(Data);

					// 구매 버튼.
					if ((expiredTime - nowTime).TotalDays < 3 || Application.platform == RuntimePlatform.WindowsEditor)
					{
						UIHelper.SetInteractable(ButtonBuy, (limitedStatus.IsLimitedType == false || limitedStatus.IsAllowBuy));
					}
					else
					{
						UIHelper.SetInteractable(ButtonBuy, false);
					}

					// 남은 시간 텍스트 갱신.
					UIHelper.SetActive(TextExpired, true);
					UIHelper.SetText(TextExpired, string.Format(textExpireFormat, expiredTime.ToString("yyyy/MM/dd")));
				}
			}
			else
			{
				bActiveImageIap = true;

				ManagerBundle.GameBundle.GetSpriteAsync(Data.IapPicture, E_BundleKind.IapPicture, ImageIapPicture);

				// 일반 IAP.
				UIHelper.SetActive(ImageIapPicture, true);
				UIHelper.SetActive(ButtonReceive, false);
				UIHelper.SetActive(IconList, false);
				UIHelper.SetText(TextBuy, string.Format(LocalizeManager.Instance.GetMessage("IAP_MONTHLY_BUY"), Data.DisplayPrice));
				UIHelper.SetInteractable(ButtonBuy, (limitedStatus.IsLimitedType == false || limitedStatus.IsAllowBuy));
				UIHelper.SetActive(TextExpired, false);
				
				UIHelper.SetActive(ToggleTodayOff, inShowTodayOff);
				ToggleTodayOff.isOn = false;
			}

			// bActiveImageIap switches between the buy panel and the receive panel, each with its
			// own close button.
			UIHelper.SetActive(BuyPanel, bActiveImageIap);
			UIHelper.SetActive(ButtonBuyPanelClose, bActiveImageIap);
			UIHelper.SetActive(ReceivePanel, !bActiveImageIap);
			UIHelper.SetActive(ButtonReceivePanelClose, !bActiveImageIap);
		}

		// 버튼 클릭.
		// 구매.
		public void OnButtonBuyClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			IapManager iap = Util.FrameworkManager.GetFramework<IapManager>();
			iap.BuyProduct(Data, string.Empty, OnIapCheckDone);
		}

		// 받기.
		public void OnButtonReceiveClicked()
		{
			// The reply's result is not used. The button state is recomputed from save data before
			// closing.
			ManagerConnect.Iap.RequestMonthlyReceive(Data.MonthlyId, (result, response) =>
				{
					bool active = ManagerSave.Player.VipInfo.IsAllowReceive(Data);

					UIHelper.SetInteractable(ButtonReceive, active);
					UIHelper.SetEnum(EnumReceive, (active ? 0 : 1));
					ClosePanel();
				});
		}

		// 취소.
		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			ClosePanel();
		}

		// Iap.
		protected void OnIapCheckDone(bool inResult)
		{
			ClosePanel();
		}

        public void OnToggleTodayOffChanaged(bool inTodayOff)
        {
            // Only switching the toggle on records today-off for this product and closes the
            // panel. Switching it off does nothing.
            if (inTodayOff == true)
            {
				IapProductHelper.SetTodayOff(Data);

                ClosePanel();
            }
        }
	}
}
