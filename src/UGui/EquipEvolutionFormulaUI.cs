/*
 * One evolution choice. Refresh takes an evolution id, looks up that equipment's data, and shows
 * its property icon and stars. A focus overlay, spawned from FocusPrefab when first needed,
 * follows the Focus flag, and setting Focus updates the overlay at once.
 */
using ZalviMex;
using UnityEngine;

namespace UGui
{
    public class EquipEvolutionFormulaUI : MonoBehaviour
    {
        public GameObject FocusPrefab;
        [HideInInspector]
        public GameObject FocusObject;
        public EnumIcon PropertyIcon;
        public StarUI StarUi;
        public baseEquip EquipInfo { get; protected set; }
        private bool _focus;

        public bool Focus
        {
            get { return _focus; }
            set
            {
                _focus = value;
                RefreshFocus();
            }
        }

        public int EvolutionId { get; protected set; }

        public void Refresh(int inEvolutionId)
        {
            // LoadFocusObject also reapplies the stored focus state to the overlay.
            LoadFocusObject();
            EvolutionId = inEvolutionId;
            EquipInfo = ManagerData.GameData.GetEquip(EvolutionId);
            UIHelper.SetEnum(PropertyIcon, (int)EquipInfo.Property);

            if (StarUi != null)
                StarUi.SetStar(EquipInfo.Star);
        }

        protected void LoadFocusObject()
        {
            if (FocusObject == null
                && FocusPrefab != null)
            {
                FocusObject = Instantiate(FocusPrefab);
                FocusObject.transform.SetParent(transform, false);
                // The overlay is parented to the icon and offset by -1 on local z.
                FocusObject.transform.localPosition = new Vector3(0, 0, -1);
            }

            RefreshFocus();
        }

        public void RefreshFocus()
        {
            // Called both by the Focus setter and by LoadFocusObject during Refresh.
            UIHelper.SetActive(FocusObject, _focus);
        }
    }
}
