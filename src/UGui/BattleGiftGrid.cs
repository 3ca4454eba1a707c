/*
 * Fills a battle's reward grid. Gifts are sorted by ascending Chances, and gifts with no chance,
 * no kind or no count are dropped. Each remaining gift becomes an OwnerKindData shown on a pooled
 * GeneralIcon under GiftGridObject, and the whole component is hidden when nothing is left.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UGui
{
    public class BattleGiftGrid : MonoBehaviour
    {
        #region Field
        public GameObject GiftGridObject;

        public GeneralIcon IconPrefab;

        public int MaxGiftCount = 3;

        public Sprite HiddenGiftSprite;

        public bool HideImage;

        private bool bIgnore;

        private int mIgnoreIdx;

        #endregion

        #region Public
        /// <summary>
        /// 刷新關卡的獎勵
        /// </summary>
        /// <param name="inGift"></param>
        public void Refresh(List<baseGift> inGift, bool bHideImage = false)
        {
            this.HideImage = bHideImage;

            int count = 0;

            List<OwnerKindData> giftList = new List<OwnerKindData>();

            if (inGift != null)
            {
                // OrderBy is stable, so gifts with equal Chances keep their incoming order, and
                // lower Chances come first.
                inGift = inGift.OrderBy(x => x.Chances).ToList();

                for (int i = 0; i < inGift.Count; i++)
                {
                    baseGift gift = inGift[i];

                    if (gift.Chances <= 0 || gift.GiftKind == E_OwnerKind.None || gift.GiftCount <= 0)
                    {
                        continue;
                    }

                    ++count;

                    var temp = new OwnerKindData(gift);

                    giftList.Add(temp);
                }
            }
           
            // The grid hides itself when no valid gift remains; the icon pool is still requested
            // with that count of zero.
            UIHelper.SetActive(this.gameObject, count != 0);
            List<GeneralIcon> indicators = this.GiftGridObject.GetComponentsInChildren(this.IconPrefab, count);

            for (int i = 0; i < indicators.Count; i++)
            {
                // Icons past MaxGiftCount are hidden; with the default of 3, the fourth and later
                // valid gifts are not shown.
                if (i >= this.MaxGiftCount)
                {
                    indicators[i].gameObject.SetActive(false);
                    continue;
                }

                // Icons and giftList share indexes, so the i-th icon shows the i-th gift in the
                // sorted, filtered order.
                OwnerKindData giftData = giftList[i];
                indicators[i].Refresh(giftData);
            }
        }

        #endregion
    }
}
