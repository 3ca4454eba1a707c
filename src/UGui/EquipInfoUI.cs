/*
 * Displays a unitEquip: icon, name, level against max level, final HP, attack and defence,
 * description, property icon and stars. Refresh stores the data, then turns every display part on
 * or off depending on whether data was given. It returns early on null, so the old values are
 * hidden but not cleared.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipInfoUI : MonoBehaviour
    {
        public Image ImageIcon;
        public EnumIcon PropertyIcon;
        public Text TextName;
        public Text LabelLevel;
        public Text LabelProperty;
        public Text LabelHP;
        public Text LabelAtk;
        public Text LabelDef;
        public Text TextLevel;
        public Text TextHP;
        public Text TextAtk;
        public Text TextDef;
        public Text TextDesc;
        public StarUI StarUi;

        public unitEquip Data { get; protected set; }

        public void Refresh(unitEquip inEquip)
        {
            Data = inEquip;

            // Only null counts as empty here; the unitEquip.IsNullOrEmpty check is not used.
            var tEnable = Data != null;

            RefreshVisible(tEnable);

            if (!tEnable)
                return;

            // The sprite loads asynchronously from the equipment icon bundle into ImageIcon.
            ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon,
                E_BundleKind.Icon_Equips, ImageIcon);
            UIHelper.SetText(TextName, Data.Name);
            // Example: level 5 of a maximum of 20 shows 5/20.
            UIHelper.SetText(TextLevel,
                Data.Level + "/" + Data.MaxLevel);
            UIHelper.SetText(TextHP, Data.FinalHP.ToString());
            UIHelper.SetText(TextAtk, Data.FinalAtk.ToString());
            UIHelper.SetText(TextDef, Data.FinalDef.ToString());
            UIHelper.SetText(TextDesc, Data.Description);
            UIHelper.SetEnum(PropertyIcon, (int) Data.Property);

            if (StarUi != null)
                StarUi.SetStar(Data.Star);
        }

        /// <summary>
        /// Labels, values and stars are toggled together, so no label stays visible beside a hidden
        /// value.
        /// </summary>
        private void RefreshVisible(bool inOnOff)
        {
            UIHelper.SetActive(ImageIcon, inOnOff);
            UIHelper.SetActive(PropertyIcon, inOnOff);
            UIHelper.SetActive(TextName, inOnOff);
            UIHelper.SetActive(LabelLevel, inOnOff);
            UIHelper.SetActive(LabelProperty, inOnOff);
            UIHelper.SetActive(LabelHP, inOnOff);
            UIHelper.SetActive(LabelAtk, inOnOff);
            UIHelper.SetActive(LabelDef, inOnOff);
            UIHelper.SetActive(TextLevel, inOnOff);
            UIHelper.SetActive(TextHP, inOnOff);
            UIHelper.SetActive(TextAtk, inOnOff);
            UIHelper.SetActive(TextDef, inOnOff);
            UIHelper.SetActive(TextDesc, inOnOff);
            UIHelper.SetActive(StarUi, inOnOff);
        }
    }
}
