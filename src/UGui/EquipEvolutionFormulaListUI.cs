/*
 * Fills a grid with one icon per evolution id of an equipment and tracks which icon has focus.
 * Refresh gets Icons from the container with a GetComponentsInChildren call given the prefab and
 * the formula count, refreshes and renames each one, and focuses the first. SetFocus flags a
 * single icon and remembers it as FocusIcon, which EquipEvolutionsPanel reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipEvolutionFormulaListUI : MonoBehaviour
    {
        public EquipEvolutionFormulaUI PrefabIcon;
        public GridLayoutGroup Container;
        public List<EquipEvolutionFormulaUI> Icons{ get; protected set; }
        public EquipEvolutionFormulaUI FocusIcon { get; protected set; }

        private string _prefabName = string.Empty;

        public void Refresh(unitEquip inEquip)
        {
            // The prefab name is read once and cached, then used to name the icons.
            if (string.IsNullOrEmpty(_prefabName))
                _prefabName = PrefabIcon.name;

            if (inEquip == null
                || inEquip.Evolutions == null)
            {
                // With no equipment or no evolutions, child icons of the prefab type are hidden,
                // and Icons and FocusIcon keep their earlier values.
                Container.gameObject.HideComponentsInChildren(PrefabIcon);
                return;
            }

            var tFormulas = inEquip.Evolutions;
            Icons = Container.gameObject
                .GetComponentsInChildren(PrefabIcon, tFormulas.Length);

            for (var tI = 0; tI < tFormulas.Length; tI ++)
            {
                var tIcon = Icons[tI];
                var tEvolutionId = tFormulas[tI];
                tIcon.Refresh(tEvolutionId);
                tIcon.Focus = false;
                // Example: a prefab named Icon gives icons named Icon_0, Icon_1 and so on.
                tIcon.name = _prefabName + "_" + tI;
            }
            if (Icons.Count > 0)
                SetFocus(Icons[0]);
        }

        public void SetFocus(EquipEvolutionFormulaUI inIcon)
        {
            // Every icon other than inIcon gets Focus false; an icon not in Icons clears all the
            // flags but is still stored as FocusIcon.
            foreach (var tEquipIcon in Icons)
                tEquipIcon.Focus = tEquipIcon == inIcon;

            FocusIcon = inIcon;
        }
    }
}
