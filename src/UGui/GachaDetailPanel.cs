/*
 * Shows a gacha's odds and the prizes it can give. Refresh fills localized chance labels from a
 * baseLottery, gathers the gifts of all its tables without repeats, sorts them by Quality from
 * high to low and binds one GeneralIcon per gift in the grid. The first icon is then focused.
 * SetFocusIcon keeps the per-icon Focus flags, the FocusIcon property and the large DetailIcon in
 * step, so later focus changes should go through it. Closing plays the cancel sound before the
 * base panel closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Util;

namespace UGui
{
    public class GachaDetailPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GachaDetailPanel";

        public GeneralIcon DetailIcon;
        public GeneralIcon GachaDetailPrefab;
        public GridLayoutGroup GachaDetailContainer;
        public List<GeneralIcon> GachaDetailItems;

        public Text[] EquipChances;
        public Text MaterialChances;
        public Text FragmentChances;
        public Text ItemChances;

        public GeneralIcon FocusIcon { get; protected set; }

        public void Refresh(baseLottery gachadata)
        {
            var epuipcout = gachadata.EquipQualityChances.Count;
            // Each label shows the quality and chance at the same index. Labels past the number of
            // quality entries are left as they were, and a chance of 0 hides its label.
            if (EquipChances != null)
            {
                for (int i = 0; i < EquipChances.Length; i++)
                {
                    if (i < epuipcout)
                    {
                        UIHelper.SetText(EquipChances[i], string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Equip"), gachadata.EquipQualityChances[i].Quality, gachadata.EquipQualityChances[i].Chance));
                        UIHelper.SetActive(EquipChances[i], gachadata.EquipQualityChances[i].Chance>0);
                    }
                }
            }

            // The material, fragment and item labels follow one rule: a null field is skipped, the
            // text is always refreshed, and the label is visible only for a chance above 0.
            if (MaterialChances != null)
            {
                UIHelper.SetText(MaterialChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Material"), gachadata.MaterialChance));
                UIHelper.SetActive(MaterialChances, gachadata.MaterialChance > 0);
            }

            if (FragmentChances != null)
            {
                UIHelper.SetText(FragmentChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Fragment"), gachadata.FragmentChances));
                UIHelper.SetActive(FragmentChances, gachadata.FragmentChances > 0);
            }

            if (ItemChances != null)
            {
                UIHelper.SetText(ItemChances, string.Format(LocalizeManager.Instance.GetMessage("GachaDetailPanel_Item"), gachadata.ItemChances));
                UIHelper.SetActive(ItemChances, gachadata.ItemChances > 0);
            }

            var list = new List<baseGift>();

            foreach (baseLotteryTable table in gachadata.Tables)
            {
                foreach (baseGift gift in table.Gifts)
                {
                    // Each GiftID is kept once, using the first gift met across the tables in
                    // order. When no gift matches, Find yields the default, and its GiftID of 0
                    // marks the ID as new.
                    var result = list.Find((tmp) => tmp.GiftID == gift.GiftID);
                    if (result.GiftID == 0)
                    {
                        list.Add(gift);
                    }
                }
            }

            SortOption option = new SortOption { FieldNames = new string[] { "Quality" } };
            list = SortHelper.Sort(list, option, ESortDirection.Desc);

            // The loop reads one icon per gift by index, so the returned list must hold at least
            // list.Count icons.
            GachaDetailItems = GachaDetailContainer.gameObject.GetComponentsInChildren<GeneralIcon>(GachaDetailPrefab, list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                var icon = GachaDetailItems[i];
                var data = list[i];
                icon.Refresh(new OwnerKindData(data));
                UIHelper.SetActive(icon.ImageBar, true);
                // The bar is always shown, while the name text is shown only for character
                // fragments.
                UIHelper.SetActive(icon.TextName, icon.Kind == E_OwnerKind.CharacterFragment);
            }

            // Only y is reset to 0 and x is kept, so the grid does not carry over an earlier
            // vertical offset.
            GachaDetailContainer.transform.localPosition = new Vector2(GachaDetailContainer.transform.localPosition.x, 0);

            if (GachaDetailItems.Count > 0)
            {
                FocusIcon = GachaDetailItems[0];
                GachaDetailItems[0].Focus = true;
            }
            else
            {
                FocusIcon = null;
            }
            SetFocusIcon(FocusIcon);
        }

        /// <summary>
        /// Focus is matched by reference, so at most one icon is flagged. Passing null clears every
        /// flag and hands null to DetailIcon.Refresh.
        /// </summary>
        public virtual void SetFocusIcon(GeneralIcon inIcon)
        {
            foreach (var icon in GachaDetailItems)
            {
                icon.Focus = (icon == inIcon);
            }
            FocusIcon = inIcon;
            DetailIcon.Refresh(FocusIcon);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel();
        }
    }
}
