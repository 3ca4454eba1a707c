/*
 * Shows one equipment's property icon, sprite, level, name, description and stars. Everything is
 * hidden when the data is null or its DataID is 0. Equiped and Selected read and set the active
 * state of their marker objects directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipmentIcon : MonoBehaviour
    {
        public EnumIcon PropertyIcon;
        public Image ImageEquip;
        public Text TextLevel;
        public Text TextName;
        public Text TextDesc;
        public StarUI StarUi;
        public Image ImageSelected;
        public GameObject EquipedObject;

        public bool Equiped {
            get { return UIHelper.GetActive(EquipedObject); }
            set { UIHelper.SetActive(EquipedObject, value); }
        }

        public bool Selected {
            get { return UIHelper.GetActive(ImageSelected); }
            set { UIHelper.SetActive(ImageSelected, value); }
        }

        public unitEquip Data { get; protected set; }

        public void Refresh(unitEquip inData)
        {
            Data = inData;

            bool active = Data != null && Data.DataID != 0;
            UIHelper.SetActive(PropertyIcon, active);
            UIHelper.SetActive(ImageEquip, active);
            UIHelper.SetActive(TextLevel, active);
            UIHelper.SetActive(TextName, active);
            UIHelper.SetActive(TextDesc, active);
            // Reads the marker's state from before this call, so the marker is never turned on
            // here, and an empty slot hides it.
            UIHelper.SetActive(ImageSelected, active && Selected);
            UIHelper.SetActive(StarUi, active);


            if (!active)
                return;

            UIHelper.SetEnum(PropertyIcon, (int)Data.Property);
            UIHelper.SetText(TextLevel, "Lv." + Data.Level);
            UIHelper.SetText(TextName, Data.Name);
            UIHelper.SetText(TextDesc, Data.Description);
            StarUi.SetStar(Data.Star);
            // Loads the sprite asynchronously from the equipment icon bundle into ImageEquip.
            ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Equips, ImageEquip, true);
        }
    }
}
