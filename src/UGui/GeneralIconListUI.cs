/*
 * Keeps a grid of icon components under Container in step with a list of data items. Refresh gets
 * icons for the item count from Container's children and fills them in order. It gives each icon a
 * name and an IconIndex equal to its position. Sort reorders the children and renumbers them the
 * same way. The lookup, focus and scroll methods all work on the Icons list, so Refresh must run
 * before them. ScrollToIcon turns an icon's IconIndex into grid coordinates and then into
 * ScrollRect normalized positions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralIconListUI : MonoBehaviour
    {
        [SerializeField]
        public GeneralIcon IconPrefab;
        [SerializeField]
        public Transform ObjectRemove;
        [SerializeField]
        public GridLayoutGroup Container;
        [SerializeField]
        public ScrollRect ScrollRect;
        [SerializeField]
        public Canvas PanelCanvas;

        /// <summary>
        /// Icon names are built from the prefab name, cached on the first Refresh. Sort reuses the
        /// cache, so before any Refresh it is still empty.
        /// </summary>
        string _prefabName = string.Empty;

        public GeneralIcon FocusIcon { get; set; }
        public List<GeneralIcon> Icons { get; protected set; }
        public Type ElementDataType { get; protected set; }

        public void Refresh<T>(List<T> inSources)
        {
            if (string.IsNullOrEmpty(_prefabName))
            {
                _prefabName = IconPrefab.name;
            }
            //刷新物件表格
            Icons = Container.gameObject.GetComponentsInChildren(IconPrefab, inSources.Count);
            // The item type is kept so callers can tell what kind of data the current icons carry.
            ElementDataType = typeof(T);
            //迴圈建立UI物件
            for (int i = 0; i < inSources.Count; i++)
            {
                var tmpIcon = Icons[i];
                var tmpSource = inSources[i];
                // 刷新物件
                tmpIcon.Refresh(tmpSource);
                // A reused icon may still show selection or focus from its previous item, so both
                // are cleared here.
                tmpIcon.Selected = false;
                tmpIcon.Focus = false;
                tmpIcon.name = $"{_prefabName}_{i}";
                // ScrollToIcon reads IconIndex to find the icon's grid cell, so it must equal the
                // icon's position in the list.
                tmpIcon.IconIndex = i;
                tmpIcon.ReSort(PanelCanvas);
            }
        }

        public void Sort<T>(SortOption inOption, ESortDirection inDir)
        {
            // After sorting, Icons follows the new child order; the names and IconIndex are
            // updated to match it.
            Icons = Container.gameObject.SortChilds<GeneralIcon, T>(inOption, inDir, false);
            for (int i = 0; i < Icons.Count; i++)
            {
                var tmpIcon = Icons[i];
                tmpIcon.name = $"{_prefabName}_{i}";
                tmpIcon.IconIndex = i;
            }

            //曝音符放在第一排
            if (ObjectRemove != null)
            {
                // This runs after the renumbering, so ObjectRemove's move to the front does not
                // change the icon names or indices.
                ObjectRemove.SetAsFirstSibling();
            }
        }

        public GeneralIcon GetIcon<T>(T inData)
        {
            if(inData == null){
                return null;
            }
            // Both sides are cast to object, so only the very same reference matches, not an equal
            // copy.
            return Icons.Find(x => (object)x.GetData<T>() == (object)inData);
        }

        /// <summary>
        /// Matches by the value of a public property of T, looked up by name through reflection.
        /// Each icon's Data is compared with inData through object.Equals. For example, "ID" with
        /// inData.ID == 5 returns the first icon whose Data.ID is 5. A missing property, a null
        /// argument or any exception during the lookup (such as an icon whose Data is not a T)
        /// gives null.
        /// </summary>
        public GeneralIcon GetIcon<T>(T inData, string inFieldName)
        {
            if (inData == null || string.IsNullOrEmpty(inFieldName)){
                return null;
            }
            try
            {
                var tmpType = typeof(T);
                var tmpField = tmpType.GetProperty(inFieldName);
                if (tmpField == null)
                {
                    return null;
                }
                var tmpFieldInfo = tmpField;
                return Icons.Find(x => Equals(tmpFieldInfo.GetValue(x.Data, null), tmpFieldInfo.GetValue(inData, null)));
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// With no argument, every icon loses focus and FocusIcon becomes null; otherwise only the
        /// matching icon is focused.
        /// </summary>
        public void SetFocus(GeneralIcon inIcon = null)
        {
            foreach (var tmpIcon in Icons)
            {
                tmpIcon.Focus = inIcon != null && tmpIcon == inIcon;
            }
            FocusIcon = inIcon;
        }

        public void ScrollToHead()
        {
            // In ScrollRect normalized coordinates, horizontal 0 is the left edge and vertical 1
            // is the top.
            ScrollRect.horizontalNormalizedPosition = 0;
            ScrollRect.verticalNormalizedPosition = 1;
        }

        public void ScrollToIcon(GeneralIcon inIcon)
        {
            if (ScrollRect == null || inIcon == null)
            {
                return;
            }

            // tmpTeam is the number of icons per row and tmpRow the vertical divisor, each kept at
            // least 1 so the divisions below never divide by zero.
            int tmpCount = Icons.Count;
            int tmpTeam = 1;
            int tmpRow = 1;
            switch (Container.constraint)
            {
                // Example: 4 columns and 10 icons give tmpTeam 4 and tmpRow ceil(2.5)-1 = 2. Icon
                // 9 then lands at x 1, y 2, which scrolls to horizontal 0.25 and vertical 0, the
                // bottom.
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    //每行ICON數量
                    tmpTeam = Mathf.Clamp(
                        Container.constraintCount, 1, int.MaxValue);
                    //總行數
                    tmpRow = Mathf.Clamp(
                        Mathf.CeilToInt((float)tmpCount / (float)tmpTeam) - 1, 1, int.MaxValue);
                    break;
                // Example: 3 rows and 10 icons give tmpRow 2 and tmpTeam ceil(10/3) = 4, and the
                // same index arithmetic follows.
                case GridLayoutGroup.Constraint.FixedRowCount:
                    //總行數
                    tmpRow = Mathf.Clamp(
                        Container.constraintCount - 1, 1, int.MaxValue);
                    //每行ICON數量
                    tmpTeam = Mathf.Clamp(
                        Mathf.CeilToInt((float)tmpCount / (float)Mathf.Max(Container.constraintCount, 1)), 1, int.MaxValue);
                    break;
                default:
                    // A flexible grid has no fixed row or column count to compute from, so the
                    // scroll position is left alone.
                    return;
            }
            //ICON的行列座標
            int tmpX = inIcon.IconIndex % tmpTeam;
            int tmpY = inIcon.IconIndex / tmpTeam;

            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp((float)tmpX / (float)tmpTeam, 0, 1f);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1f - (float)tmpY / (float)tmpRow, 0, 1f);
        }

        public void HideList()
        {
            // Passes a count of zero to the same child lookup Refresh uses. Icons is not
            // reassigned here.
            Container.gameObject.GetComponentsInChildren(IconPrefab, 0);
        }
    }

}
