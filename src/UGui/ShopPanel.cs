/*
 * Hosts the shop's paged panel, whose page indices follow EShopPage order. Showing a page records
 * it as CurrentPage, logs a page-view analytics event, and redraws the icon list for the matching
 * EShopType along with the coin and crystal counters. A product icon click is routed by shop type,
 * and for crystals by IAP product type, either to a detail panel or straight to a store purchase.
 * Detail panels call back with a flag that triggers a redraw. On some Android store setups,
 * crystal items skip this routing and buy through DoMolBuy. The close callback set by Refresh runs
 * after the panel closes and is then dropped.
 */
using System;
using Util;
using Iap;

namespace UGui
{
	public class ShopPanel : BaseZalviMexPanel
	{
		public const string Name = "UGuiPrefabs/ShopPanel";

		public enum EShopPage
		{
			Character	= 0,
			Cosplay,
			CoinPackage,
			CrystalPackage,
			Crystal,
		}
			
		#region cache

		public CountNumberUI CoinNumber;
		public CountNumberUI CrystalNumber;

		public ShopProductIconList IconList;

		public UnityEngine.UI.Image ImageIapCheck;

		public EShopPage CurrentPage { get; protected set; }
		public EShopType CurrentShop { get { return PageToType(CurrentPage); } }

		#endregion

		private Action _closeCallback;
		
		/// <summary>
		/// Pages map to shop types by name. Any other value, such as an index cast past Crystal,
		/// gives EShopType.None, which then reaches IconList.Refresh.
		/// </summary>
		public EShopType PageToType(EShopPage inPage)
		{
			switch (inPage)
			{
			case EShopPage.Character:
				return EShopType.Character;
			case EShopPage.CoinPackage:
				return EShopType.CoinPackage;
			case EShopPage.CrystalPackage:
				return EShopType.CrystalPackage;
			case EShopPage.Crystal:
				return EShopType.Crystal;
			case EShopPage.Cosplay:
				return EShopType.Cosplay;
			default:
				return EShopType.None;
			}
		}

		/// <summary>
		/// Page buttons are addressed by the integer value of EShopPage, so the enum order must
		/// match the button order on the board. A locked system only makes its button
		/// non-interactive.
		/// </summary>
		public override void AfterOpen ()
		{
			if(SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCharacter))
			{
				MainBoardUi.SetPageButtonInteractive((int)EShopPage.Character, false);
			}

			if(SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCosplay))
			{
				MainBoardUi.SetPageButtonInteractive((int)EShopPage.Cosplay, false);
			}

			if(SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCoinPackage))
			{
				MainBoardUi.SetPageButtonInteractive((int)EShopPage.CoinPackage, false);
			}

			if(SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCrystalPackage))
			{
				MainBoardUi.SetPageButtonInteractive((int)EShopPage.CrystalPackage, false);
			}

			if(SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCrystal))
			{
				MainBoardUi.SetPageButtonInteractive((int)EShopPage.Crystal, false);
			}
		}
			
		/// <summary>
		/// 設定要顯示頁面，這是一個公開Function。
		/// </summary>
		public void Refresh(EShopPage inPage, Action inCloseCallback = null)
		{
			// This replaces any earlier callback, so only the one from the latest Refresh runs at
			// close.
			_closeCallback = inCloseCallback;
			SetDefaultPage((int)inPage);
		}

		#region UI Response

		/// <summary>
		/// 當商店頁面切換時
		/// </summary>
		protected override void OnPageShow(int inPageIndex)
		{
			// The index is cast straight to EShopPage, which relies on the page order matching the
			// enum. CurrentShop is derived from this value, so it must be set before RefreshIcons.
			CurrentPage = (EShopPage) inPageIndex;

			Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(
				eTrackerEvent.Shop.ToString(), 
				eShopAction.ShopPageView.ToString(), 
				CurrentPage.ToString (),
				1
			);

			UIHelper.SetActive(ImageIapCheck, false);
					
			RefreshIcons();
		}

		public void RefreshIcons()
		{
			IconList.Refresh(CurrentShop);
			UpdateNumber();
		}

		public void OnProductIconClicked(ShopProductIcon inIcon)
		{
			UIAudioHelper.Play(eAudioType.Enter);

			// On Android, and in the Windows editor, with the Mol or GD store type, crystal
			// products and icons without data skip the routing below and go straight to DoMolBuy.
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android
				|| UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
			{
				if(Iap.IapSetting.Instance.AndoridIapType == Iap.EAndroidIapType.Mol
					|| IapSetting.Instance.AndoridIapType == Iap.EAndroidIapType.GD)
				{
					if(inIcon.Data == null || inIcon.Data.ShopType == EShopType.Crystal)
					{
						DoMolBuy(inIcon.Data);
						return;
					}
				}
			}

			if (inIcon == null || inIcon.Data == null)
			{
				return;
			}

			switch (inIcon.Data.ShopType)
			{
			case EShopType.Character:
				ShopCharacterPanel characterPanel = CanvasControl.Instance.ShowPanel<ShopCharacterPanel>("UGuiPrefabs/ShopCharacterPanel");
				if(characterPanel != null)
				{
					characterPanel.Refresh(inIcon, delegate(bool inUpdate) 
						{
							if(inUpdate)
							{
								RefreshIcons();
							}
						});
				}
				break;
			// Package and monthly crystal products open a detail panel first. Every other IAP
			// product type starts the store purchase at once.
			case EShopType.Crystal:
				switch (inIcon.Data.IapProductType)
				{
				case EIapProductType.Package:
				case EIapProductType.Monthly:
				case EIapProductType.HomeMonthly:
					ShopMonthlyPanel monthlyPanel = CanvasControl.Instance.ShowPanel<ShopMonthlyPanel>("UGuiPrefabs/ShopMonthlyPanel");
					if(monthlyPanel != null)
					{
						monthlyPanel.Refresh(inIcon.Data);
					}
					break;
				default:
					DoIapBuy(inIcon.Data);
					break;
				}
				break;
			case EShopType.Cosplay:
				ShopCosplayPanel cosplayPanel = CanvasControl.Instance.ShowPanel<ShopCosplayPanel>("UGuiPrefabs/ShopCosplayPanel");
				if (cosplayPanel != null)
				{
					// The cosplay panel receives only the first good's id, so a cosplay product
					// must hold at least one good.
					cosplayPanel.Refresh(inIcon.Data.Goods[0].Id, delegate (bool ret) { if (ret) RefreshIcons(); });
				}
				break;
			default:
				ShopGoodsPanel panel = CanvasControl.Instance.ShowPanel<ShopGoodsPanel>("UGuiPrefabs/ShopGoodsPanel");
				if(panel != null)
				{
					panel.Refresh(inIcon, delegate(bool inUpdate) 
						{
							if(inUpdate)
							{
								RefreshIcons();
							}
						});
				}
				break;
			}
		}

		/// <summary>
		/// Sends the player to the crystal package page. It switches only when that page is not
		/// already current.
		/// </summary>
		public void OnCoinBuyClicked()
		{
			if(CurrentPage != EShopPage.CrystalPackage)
			{
				SetDefaultPage((int)EShopPage.CrystalPackage);
			}
		}

		public void OnCrystalBuyClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
		}

		public void DoMolBuy(ShopProduct inProduct)
		{
			Util.FrameworkManager.GetFramework<Iap.IapManager>().BuyProduct(inProduct, string.Empty, OnMolBuyFinished);
		}

		/// <summary>
		/// On success, OnIapCheckDone is handed to the message box as its callback. On failure it
		/// is called at once.
		/// </summary>
		protected void OnMolBuyFinished(bool inResult)
		{
			if(inResult)
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage ("IAP_MOL_PURCHASE_SUCCESS"), 
					() => 
					{
						OnIapCheckDone(inResult);
					});
			}
			else
			{
				OnIapCheckDone(inResult);
			}
		}

		public void DoIapBuy(ShopProduct inProduct)
		{
			FrameworkManager.GetFramework<IapManager>().BuyProduct(inProduct, string.Empty, OnIapCheckDone);
		}

		public void UpdateNumber()
		{
			CoinNumber.UpdateNumber(ManagerSave.Player.PlayerCoin);
			CrystalNumber.UpdateNumber(ManagerSave.Player.PlayerCrystal);
		}

		public override void BeforeClose()
		{
			SystemSwitchHelper.RefreshInspectCount();
		}
		
		public override void AfterClose()
		{
			// The callback is cleared after it runs, so a later close without a new Refresh does
			// not fire it again.
			if(_closeCallback != null)
			{
				_closeCallback();
			}

			_closeCallback = null;
		}

		#endregion

		#region IAP callback

		protected void OnIapCheckDone(bool inResult)
		{
		}

		public void OnIapBuySuccess(ShopProduct inProduct, ResponseIapVerify inResponse)
		{
			// Only the crystal page redraws after a verified purchase. Other pages keep their
			// current icons.
			if(CurrentPage != EShopPage.Crystal) return;

			RefreshIcons();
		}

		public void ForceRefreshIapMenu()
		{
			// The IAP menu is rebuilt only while the crystal page is shown, and only if the icon
			// list exists.
			if(CurrentPage != EShopPage.Crystal) return;


			if(IconList != null)
			{
				IconList.ForceRefreshIapMenu();
			}
		}

		#endregion

		#region switch helper

		bool bShopBGMMute;

		#endregion
	}
}
