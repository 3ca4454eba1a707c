/*
 * Fills an item detail view from a unitItem: icon sprite, name, description, level display,
 * property icon, stars and a localized attack-type label. A null item hides the main visuals and
 * nothing else is read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ItemInfoUI : MonoBehaviour
    {
        public Image ImageIcon;
        public EnumIcon PropertyIcon;
        public Text TextName;
        public Text LabelLevel;
        public Text LabelProperty;
        public Text LabelHP;
        public Text LabelAtk;
        public Text LabelDef;
        public LevelUI LevelUi;
        public Text TextLevel;
        public Text TextHP;
        public Text TextAtk;
        public Text TextDef;
        public Text TextDesc;

        public StarUI StarUi;
        public Button ButtonLevelUp;

        public unitItem Data { get; protected set; }

        public void Refresh(unitItem inItem)
        {
            Data = inItem;
            // For a null item, tmpOnOff is false, so RefreshVisible hides the icon, property icon,
            // name, description and stars, and the method returns before any field is read.
            var tmpOnOff = !(Data == null);
            RefreshVisible(tmpOnOff);

            if (!tmpOnOff)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(Data.Picture, E_BundleKind.Items, ImageIcon);

            UIHelper.SetText(TextName, Data.Name);
            UIHelper.SetText(TextDesc, Data.Description);

            UIHelper.SetLevel(LevelUi, inItem.Level, inItem.MaxLevel);
            // The level-up button is hidden once the item reaches max level.
            UIHelper.SetActive(ButtonLevelUp, !inItem.IsMaxLevel);

            UIHelper.SetEnum(PropertyIcon, (int) Data.Property);

            if (StarUi != null)
            {
                StarUi.SetStar(Data.Star);
            }

            // IsAttackTypeIcon selects message SkillBaseKind_0; otherwise SkillBaseKind_1 is used.
            UIHelper.SetText(LabelProperty, Data.IsAttackTypeIcon
                ? LocalizeManager.Instance.GetMessage("SkillBaseKind_0")
                : LocalizeManager.Instance.GetMessage("SkillBaseKind_1"));
        }

        /// <summary>
        /// Only these five elements are toggled; the level display, labels and level-up button keep
        /// their earlier state.
        /// </summary>
        private void RefreshVisible(bool inOnOff)
        {
            UIHelper.SetActive(ImageIcon, inOnOff);
            UIHelper.SetActive(PropertyIcon, inOnOff);
            UIHelper.SetActive(TextName, inOnOff);
            UIHelper.SetActive(TextDesc, inOnOff);
            UIHelper.SetActive(StarUi, inOnOff);
        }
    }
}
