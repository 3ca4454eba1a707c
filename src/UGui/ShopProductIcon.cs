/*
 * Renders one shop tile from a ShopProduct. Refresh stores the product and sets its name, sale
 * badge and limited-time end date. It then picks a routine by shop type (character, crystal,
 * cosplay or default), which decides which background, icon, cost and owned/sold labels are
 * visible and fills the cost display. The crystal routine also asks the store whether Google and
 * Apple products are available, hides the whole tile when they are not, and shows an active
 * subscription's expiry in place of the price. RefreshMolIcon is a separate mode that turns the
 * tile into an exchange-rate card and hides the product visuals. RefreshLimitedCount shows the
 * purchase limit counter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using Util;
using Iap;

namespace UGui
{
	public class ShopProductIcon : MonoBehaviour
	{
		#region cache

		public Text TextName;
		public Image ImageBg;

		public Image ImageIcon;

		public EnumIcon IconCharacterFrame; // 依Character JoinType決定顯示
		public Image ImageCharacter;

		public Image ImageMolBg;
		public Image ImageMol;
		public Image ImageMolProduct;

		public EnumIcon IconOnSale;
		public Text TextOnSale;

		public Text TextLimitedSales;

		public Text TextExpireDate;

		public Button ButtonIcon;

		public Image ImageDisable;

		public CostUI CostUi;

		public Text LabelSold;

		public Text LabelOwned;

		public GameObject MolRateRoot;

		public Text TextMolRate;

		public GeneralIcon Icon;

		#endregion

		public ShopProduct Data { get; protected set; }

		public bool UseMol { get; protected set; }

		/// <summary>
		/// With null data the method returns right after clearing UseMol, so every widget keeps
		/// what the previous product set.
		/// </summary>
		public void Refresh(ShopProduct inProduct)
		{
			Data = inProduct;
			UseMol = false;

			if(Data == null)
			{
				return;
			}

			UIHelper.SetText(TextName, Data.Name);

			// Hidden here because only the crystal routine's active-subscription branch turns it
			// back on.
			UIHelper.SetActive(TextExpireDate, false);

			switch(Data.ShopType)
			{
			case EShopType.Character:
				RefreshCharacterIcon();
				break;
			case EShopType.Crystal:
				RefreshCrystalIcon();
				break;
			case EShopType.Cosplay:
				RefreshCosplayIcon();
				break;
			default:
				RefreshDefaultIcon();
				break;
			}

			// The sale enum value selects the badge image. Badge and text are both hidden for
			// EShopOnSaleType.None.
			UIHelper.SetEnum(IconOnSale, (int)Data.OnSale);
			UIHelper.SetText(TextOnSale, Data.OnSaleInfo);
			UIHelper.SetActive(IconOnSale, Data.OnSale != EShopOnSaleType.None);
			UIHelper.SetActive(TextOnSale, Data.OnSale != EShopOnSaleType.None);

			if(Data.LimitedSales)
			{
				UIHelper.SetActive(TextLimitedSales, true);
				
				// Only the month and day of EndTime go into the localized format, so the year is
				// not shown.
				UIHelper.SetText(TextLimitedSales, string.Format(LocalizeManager.Instance.GetMessage("ShopEndDateFormat"), Data.EndTime.ToString("MM/dd")));
			}
			else
			{
				UIHelper.SetActive(TextLimitedSales, false);
			}

			RefreshLimitedCount();
		}

		public void RenewCost(){
			CostUi.OnDataRenew ();
		}

		/// <summary>
		/// This sets UseMol, which Refresh resets to false, so it must be called after Refresh for
		/// the flag to hold.
		/// </summary>
		public void RefreshMolIcon()
		{
			UseMol = true;

			UIHelper.SetActive(ImageDisable, false);
			UIHelper.SetInteractable(ButtonIcon, true);


			UIHelper.SetActive(LabelSold, false);
			UIHelper.SetText(LabelSold, string.Empty);

			UIHelper.SetActive(LabelOwned, false);
			UIHelper.SetText(LabelOwned, string.Empty);

			UIHelper.SetActive(CostUi, false);
			UIHelper.SetActive(MolRateRoot, true);

			IapManager mgr = FrameworkManager.GetFramework<IapManager>();

			// Each platform gets its own rate line. Mol uses the manager's current rate, while
			// GDTW and GDHK read a game parameter with a fallback value. Any other platform leaves
			// the previous text in place.
			switch(mgr.IapAgent.Platform)
			{
			case Iap.EIapPlatform.Mol:
				UIHelper.SetText(TextMolRate, string.Format("1 MYR = {0}", mgr.MolExchangeRate));

				break;
			case Iap.EIapPlatform.GDTW:
				UIHelper.SetText(TextMolRate, string.Format("1 TWD = {0}", ManagerData.GameData.GetParameterInt("GDTW_exchange", 2)));
				break;
			case Iap.EIapPlatform.GDHK:
				UIHelper.SetText(TextMolRate, string.Format("1 HKD = {0}",ManagerData.GameData.GetParameterInt ("GDHK_exchange", 8)));
				break;
			}
				
			UIHelper.SetActive(TextExpireDate, false);
			UIHelper.SetActive(IconCharacterFrame, false);
			UIHelper.SetActive(ImageMolBg, true);
			UIHelper.SetActive(ImageMol, true);
			UIHelper.SetActive(ImageMolProduct, false);
			UIHelper.SetActive(ImageBg, false);
			UIHelper.SetActive(ImageIcon, false);
			UIHelper.SetActive(Icon, false);

			UIHelper.SetText(TextName, string.Empty);
			UIHelper.SetActive(IconOnSale, false);
			UIHelper.SetActive(TextOnSale, false);
			UIHelper.SetActive(TextLimitedSales, false);
			UIHelper.SetActive(TextLimited, false);
		}

		#region refresh

		protected void RefreshCharacterIcon()
		{
			UIHelper.SetActive(IconCharacterFrame, true);

			// A failure in the character lookup, the sprite request or the ownership check is
			// logged and skips the rest of this block. The owned/sold labels and cost visibility
			// then keep their earlier state, while the shared visuals and cost below are still
			// set.
			try
			{
				baseCharacter character = ManagerData.GameData.GetCharacter(Data.Goods[0].Id);

				ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, ImageCharacter, true);

				// An owned character shows the owned label and hides the cost. The sold label text
				// is filled in but stays hidden.
				bool hasCharacter = ManagerSave.Player.Characters.Exists(x => x.DataID == character.ID);
				UIHelper.SetEnum(IconCharacterFrame, (int)character.JoinType);
				UIHelper.SetActive(ImageDisable, false);
				UIHelper.SetInteractable(ButtonIcon, true);
				
				UIHelper.SetActive(LabelSold, false);
				UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_Sold"));
				
				UIHelper.SetActive(LabelOwned, hasCharacter);
				UIHelper.SetText(LabelOwned, LocalizeManager.Instance.GetMessage("Label_Owned"));

				UIHelper.SetActive(CostUi, !hasCharacter);
				UIHelper.SetActive(MolRateRoot, false);
			}
			catch(Exception e)
			{
				Debug.Log("ShopProduct Load Character Icon failed. " + e.Message);
			}

			UIHelper.SetActive(ImageMolBg, false);
			UIHelper.SetActive(ImageMol, false);
			UIHelper.SetActive(ImageMolProduct, false);
			UIHelper.SetActive(ImageBg, true);
			UIHelper.SetActive(ImageIcon, false);
			UIHelper.SetActive(Icon, false);			

			// Prices are truncated to int for the cost display, so 12.9 shows as 12.
			CostParam costParam = new CostParam()
			{
				OriginCostKind = Data.CostKind,
				OriginPrice = (int)Data.OriginPrice,
				Price = (int)Data.Price,
				TicketId = Data.TicketId,
				OriginTicketCount = Data.OriginTicketCount,
				TicketCount = Data.TicketCount
			};
			CostUi.Refresh(costParam);
		}

		protected void RefreshCrystalIcon()
		{
			// Read once, so the expiry comparison and the remaining-time span use the same
			// instant.
			DateTime time = DateTimeHelper.DateTimeNow;

			UIHelper.SetActive(ImageDisable, false);
			UIHelper.SetInteractable(ButtonIcon, true);

			UIHelper.SetActive(LabelSold, false);
			UIHelper.SetText(LabelSold, string.Empty);

			UIHelper.SetActive(LabelOwned, false);
			UIHelper.SetText(LabelOwned, string.Empty);

			UIHelper.SetActive(MolRateRoot, false);

			UIHelper.SetActive(IconCharacterFrame, false);
			UIHelper.SetActive(ImageMolBg, false);
			UIHelper.SetActive(ImageMol, false);
			// The Mol product badge appears only for crystal products whose IapPlatform is Mol.
			UIHelper.SetActive(ImageMolProduct, Data.IapPlatform == EIapPlatform.Mol);
			UIHelper.SetActive(ImageBg, true);
			UIHelper.SetActive(ImageIcon, true);
			UIHelper.SetActive(Icon, false);

			ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Shops, ImageIcon, true);

			UIHelper.SetActive(CostUi, true);
			UIHelper.SetActive(CostUi.CostKindRoot, true);
			UIHelper.SetActive(CostUi.CostIcon, false);
			UIHelper.SetActive(CostUi.TicketUi, false);
			UIHelper.SetForceColor(CostUi.TextCostColor, false);

			Product product = null;
			// Only Google and Apple products are checked against the store. Products from other
			// platforms show DisplayPrice as given.
			if(Data.IapPlatform == EIapPlatform.Google || Data.IapPlatform == EIapPlatform.Apple)
			{
				IapManager mgr = FrameworkManager.GetFramework<IapManager>();

				// Deactivating the tile's GameObject takes it out of view, and nothing in Refresh
				// turns it back on.
				if(mgr.IapAgent.IsInitialized == false)
				{
					Debug.LogWarning("IAP not init");
					UIHelper.SetActive(gameObject, false);
					return;
				}
				
				// Without a store controller the availability check is skipped and the tile stays
				// visible.
				if(mgr.IapAgent.StoreController != null)
				{
					product = mgr.IapAgent.StoreController.products.WithID(Data.IapProductId);
					if(product == null || product.availableToPurchase == false)
					{
						UIHelper.SetActive(gameObject, false);
						return;
					}
				}

				if(Data.IapProductType == EIapProductType.Monthly || Data.IapProductType == EIapProductType.HomeMonthly)
				{
					VipData vipData = ManagerSave.Player.VipInfo.Datas.Find(x=>x.id == Data.MonthlyId);
					// A subscription with no record, or one already past its expiry, shows the
					// price. An active one hides the cost and shows its end time.
					if(vipData == null || vipData.GetExpiredTime() < time)
					{
						UIHelper.SetText(CostUi.TextCost, string.Format("{0}", Data.DisplayPrice));
					}
					else
					{
						UIHelper.SetActive(CostUi, false);

						UIHelper.SetActive(TextExpireDate, true);

						DateTime expiredTime = vipData.GetExpiredTime();
						TimeSpan ts = expiredTime - time;

						// With under a day left, the expiry's clock time is shown: 5 hours left
						// prints the HH:mm:ss of the expiry moment. With a day or more left, the
						// date is shown.
						string expiredTimeStr = expiredTime.ToString(ts.TotalDays < 1 ? "HH:mm:ss" : "yyyy/MM/dd");

						UIHelper.SetText(TextExpireDate, string.Format(LocalizeManager.Instance.GetMessage("IAP_EXPIRE"), expiredTimeStr));
					}
				}
				else
				{
					UIHelper.SetText(CostUi.TextCost, Data.DisplayPrice);
				}
			}
			else
			{
				UIHelper.SetText(CostUi.TextCost, Data.DisplayPrice);
			}
		}

		protected void RefreshDefaultIcon()
		{
			// Out of stock applies only to ShopItem goods, and only when the player already holds
			// 4 or more items with the first good's id. It disables the button, shows the
			// max-bought label and hides the cost.
			bool outOfStock = Data.Goods[0].Kind == E_OwnerKind.ShopItem && ManagerSave.Player.ShopItems.FindAll(x => x.DataID == Data.Goods[0].Id).Count >= 4 ? true:false;

			// 商品都是空的
			UIHelper.SetActive(ImageDisable, outOfStock);
			UIHelper.SetInteractable(ButtonIcon, !outOfStock);

			UIHelper.SetActive(LabelSold, outOfStock);
			UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_ShopBuyMax"));
			
			UIHelper.SetActive(LabelOwned, false);
			UIHelper.SetText(LabelOwned, string.Empty);

			UIHelper.SetActive(MolRateRoot, false);

			UIHelper.SetActive(CostUi, !outOfStock);

			UIHelper.SetActive(IconCharacterFrame, false);
			UIHelper.SetActive(ImageBg, true);
			UIHelper.SetActive(ImageMolBg, false);
			UIHelper.SetActive(ImageMol, false);
			UIHelper.SetActive(ImageMolProduct, false);

			// An empty or "0" picture id falls back to the generic icon built from the first good.
			// Any other id loads a sprite from the Shops bundle.
			if(string.IsNullOrEmpty(Data.PictureId) || Data.PictureId == "0")
			{
				UIHelper.SetActive(ImageIcon, false);
				UIHelper.SetActive(Icon, true);

				ShopGood good = Data.Goods[0];
				Icon.Refresh(new OwnerKindData(good.Gift));
			}
			else
			{
				UIHelper.SetActive(ImageIcon, true);
				UIHelper.SetActive(Icon, false);

				ManagerBundle.GameBundle.GetSpriteAsync(Data.PictureId, E_BundleKind.Shops, ImageIcon, true);
			}

			CostParam costParam = new CostParam()
			{
				OriginCostKind = Data.CostKind,
				OriginPrice = (int)Data.OriginPrice,
				Price = (int)Data.Price,
				TicketId = Data.TicketId,
				OriginTicketCount = Data.OriginTicketCount,
				TicketCount = Data.TicketCount
			};
			CostUi.Refresh(costParam);

			RefreshLimitedCount();
		}

		protected void RefreshCosplayIcon()
		{
			bool haveCosplay = ManagerSave.Player.HaveCosplay(Data.Goods[0].Id);

			UIHelper.SetActive(ImageDisable, false);
			UIHelper.SetInteractable(ButtonIcon, true);

			UIHelper.SetActive(LabelSold, false);
			UIHelper.SetText(LabelSold, LocalizeManager.Instance.GetMessage("Label_Sold"));

			UIHelper.SetActive(LabelOwned, haveCosplay);
			UIHelper.SetText(LabelOwned, LocalizeManager.Instance.GetMessage("Label_Owned"));

			UIHelper.SetActive(MolRateRoot, false);

			UIHelper.SetActive(CostUi, !haveCosplay);

			UIHelper.SetActive(IconCharacterFrame, false);
			UIHelper.SetActive(ImageBg, true);
			UIHelper.SetActive(ImageMolBg, false);
			UIHelper.SetActive(ImageMol, false);
			UIHelper.SetActive(ImageMolProduct, false);

			if (string.IsNullOrEmpty (Data.PictureId) || Data.PictureId == "0")
			{
				UIHelper.SetActive (ImageIcon, false);
				UIHelper.SetActive (Icon, true);

				var good = Data.Goods [0];
				// Unlike the default routine, this generic icon is built from the good's kind,
				// amount and id rather than from its Gift.
				Icon.Refresh (new OwnerKindData(){Kind = good.Kind, Count = good.Amount, Id = good.Id, CharacterExp = null});
			} else
			{
				UIHelper.SetActive (ImageIcon, true);
				UIHelper.SetActive (Icon, false);
				// Cosplay pictures load from the Cosplay bundle, not the Shops bundle used by the
				// other routines.
				ManagerBundle.GameBundle.GetSpriteAsync (Data.PictureId, E_BundleKind.Cosplay, ImageIcon, true);
			}

			CostParam costParam = new CostParam()
			{
				OriginCostKind = Data.CostKind,
				OriginPrice = (int)Data.OriginPrice,
				Price = (int)Data.Price,
				TicketId = Data.TicketId,
				OriginTicketCount = Data.OriginTicketCount,
				TicketCount = Data.TicketCount
			};
			CostUi.Refresh(costParam);

			RefreshLimitedCount();
		}

		protected void RefreshLimitedCount()
		{
			// Shows AllowBuyCount over LimitedCount, for example 0/3, and forces the highlight
			// colour once AllowBuyCount reaches zero. The counter is hidden for products that are
			// not of a limited type.
			LimitedStatus limitStatus = Data.GetLimitedStatus();
			UIHelper.SetActive(TextLimited, limitStatus.IsLimitedType);
			UIHelper.SetText(TextLimited, string.Format("{0}/{1}", limitStatus.AllowBuyCount, limitStatus.LimitedCount));
			UIHelper.SetForceColor(TextLimited, limitStatus.AllowBuyCount == 0);
		}

		public Text TextLimited;

		#endregion
	}
}
