/*
 * Lists the materials an equipment's formula needs in a grid, with one EquipEvolutionMaterialUI
 * per formula entry. An empty equipment hides every entry instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipEvolutionMaterialListUI : MonoBehaviour
    {
        public EquipEvolutionMaterialUI PrefabIcon;
        public GridLayoutGroup Container;
        public unitEquip Equip { get; protected set; }
        public List<EquipEvolutionMaterialUI> MaterialUis { get; protected set; }

        public void Refresh(unitEquip inEquip)
        {
            Equip = inEquip;

            // Equip is stored even when it is empty, so it always holds the last value passed in.
            if (unitEquip.IsNullOrEmpty(Equip))
            {
                Container.gameObject.HideComponentsInChildren(PrefabIcon);
                return;
            }

            var tFormulas = Equip.Info.Formula;
            // Entries are requested for the formula length, and entry i shows Formula[i].
            MaterialUis = Container.gameObject
                .GetComponentsInChildren(PrefabIcon, tFormulas.Length);

            for(var tI = 0; tI < tFormulas.Length; tI ++)
            {
                var tData = tFormulas[tI];
                var tUi = MaterialUis[tI];
                tUi.Refresh(tData);
            }
        }
    }
}
