/*
 * Fills one shop goods slot: the general icon built from the good's gift, the on-sale badge and
 * its text, and a description looked up by the good's kind and ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	/// <summary>
	/// 상점 굿즈 아이콘.
	/// </summary>
	public class ShopGoodIcon : MonoBehaviour
	{
		// 인스펙터.
		public GeneralIcon Icon;

		public Text TextName;
		public Text TextAmount;
		public EnumIcon IconOnSale;
		public Text TextOnSale;
		public StarUI StarUi;
		public Text TextDesc;

        // Property.
        public ShopGood Data
        {
            get;
            protected set;
        }

		// 굿즈 갱신.
		public void Refresh(ShopGood inGood)
		{
            Data = inGood;

            if (Data != null && Icon != null)
            {
                Icon.Refresh(new OwnerKindData(inGood.Gift));
            }

			UIHelper.SetEnum(IconOnSale, (int)Data.OnSale);
			UIHelper.SetText(TextOnSale, Data.OnSaleInfo);
			// The badge and its text are hidden when OnSale is None.
			UIHelper.SetActive(IconOnSale, (Data.OnSale != EShopOnSaleType.None));
			UIHelper.SetActive(TextOnSale, (Data.OnSale != EShopOnSaleType.None));

			UIHelper.SetText(TextDesc, Util.OwnerKindHelper.GetKindDesc(Data.Kind, Data.Id));
		}
	}
}
