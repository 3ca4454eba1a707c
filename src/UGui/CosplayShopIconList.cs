/*
 * Scrollable grid of skin tiles for one character. Refresh loads the character's cosplay list,
 * appends an ID 0 entry for the default look, and binds one tile per entry under Container,
 * numbering each tile by position. It then restores focus to FocusCosplayId. SetFocus picks one
 * tile, falling back to the first, marks only that tile focused, optionally scrolls it into view
 * and raises OnFocusNotify. SetFocusTemp only records an ID that the next Refresh applies.
 * RefreshStatus re-reads ownership on every tile.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CosplayShopIconList : MonoBehaviour
    {
        public GameObject Container;
        public CosplayShopIcon IconPrefab;
        public ScrollRect ScrollRect;

        public int FocusCosplayId { get; protected set; }
        public CosplayShopIcon FocusIcon { get; protected set; }
        public unitCosplay FocusCosplayData { get; protected set; }

        public System.Collections.Generic.List<unitCosplay> Datas { get; protected set; }
        public System.Collections.Generic.List<CosplayShopIcon> Icons { get; protected set; }

        public System.Action<CosplayShopIcon> OnFocusNotify;

        public void Refresh(int inCharacterId)
        {
            Datas = ManagerData.GameData.GetCosplayListByCharacterId(inCharacterId);
            // The default entry goes last, so it gets the highest IconIndex.
            Datas.Add(new unitCosplay()
            {
                ID = 0,
                CharacterId = inCharacterId,
                Enable = true,
            });

            // The loop indexes Icons up to Datas.Count, so at least that many tiles must come
            // back.
            Icons = Container.GetComponentsInChildren<CosplayShopIcon>(IconPrefab, Datas.Count);
            for(int i =0; i < Datas.Count; ++i)
            {
                Icons[i].Refresh(Datas[i]);
                Icons[i].IconIndex = i;
            }

            // FocusCosplayId starts at 0, so the first Refresh focuses the default tile unless
            // SetFocusTemp chose another ID. An ID with no tile falls through to the first tile.
            SetFocus(FocusCosplayId);
        }

        public void OnIconClicked(CosplayShopIcon inIcon)
        {
            if (inIcon == null || inIcon.CosplayData == null)
            {
                return;
            }

            // Clicking the focused tile does nothing. A click never scrolls, since the clicked
            // tile is already visible.
            if (FocusIcon == inIcon)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);

            SetFocus(inIcon.CosplayData, false);
        }
        public void SetFocusTemp(int inID)
        {
            // Changes no visuals. The ID takes effect on the next Refresh or SetFocus call.
            FocusCosplayId = inID;
        }
        public void SetFocus(int inID)
        {
            if (Icons == null || Icons.Count == 0)
            {
                return;
            }

            var icon = Icons.Find(x => x.CosplayId == inID);
            // An unknown ID passes null. No tile matches null, so the fallback below picks
            // Icons[0].
            SetFocus(icon != null ? icon.CosplayData : null);
        }
        public CosplayShopIcon SetFocus(unitCosplay inCosplay, bool inAutoScrollTo = true)
        {
            // Assigned before the empty check, so with no tiles FocusIcon becomes null.
            FocusIcon = GetIcon(inCosplay);
            if (Icons == null || Icons.Count == 0)
            {
                return FocusIcon;
            }

            if (FocusIcon == null)
            {
                FocusIcon = Icons[0];
            }

            FocusCosplayData = FocusIcon.CosplayData;
            FocusCosplayId = FocusCosplayData.ID;
            foreach (var icon in Icons)
            {
                icon.SetFocus(icon == FocusIcon);
            }

            if (FocusIcon != null && inAutoScrollTo)
            {
                ScrollToIcon(FocusIcon);
            }

            if (OnFocusNotify != null)
            {
                OnFocusNotify(FocusIcon);
            }

            return FocusIcon;
        }
        public CosplayShopIcon GetIcon(unitCosplay inCosplay)
        {
            if (Icons == null || Icons.Count == 0)
            {
                return null;
            }
            // Matches by record reference, not by ID.
            return Icons.Find(x => x.CosplayData == inCosplay);
        }
        public void ScrollToIcon(CosplayShopIcon inIcon)
        {
            if (ScrollRect == null || inIcon == null || Container == null)
            {
                return;
            }

            var layout = Container.GetComponent<GridLayoutGroup>();
            if (layout == null)
            {
                return;
            }

            // Estimates the grid size from the cell count. For example, with 10 cells and 3
            // columns, 10/3 rounds up to 4, minus 1 gives 3 rows.
            int nCount = Icons.Count;
            // For FixedRowCount the row count is likewise reduced by one and the columns are
            // rounded up. For example, 7 tiles in 2 rows give nRow 1 and nCol 4.
            int nCol = 1;
            int nRow = 1;
            switch (layout.constraint)
            {
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    nCol = Mathf.Clamp(layout.constraintCount, 1, int.MaxValue);
                    nRow = Mathf.Clamp(Mathf.CeilToInt((float)nCount / (float)nCol) - 1, 1, int.MaxValue);
                    break;
                case GridLayoutGroup.Constraint.FixedRowCount:
                    nRow = Mathf.Clamp(layout.constraintCount - 1, 1, int.MaxValue);
                    nCol = Mathf.Clamp(Mathf.CeilToInt((float)nCount / (float)Mathf.Max(layout.constraintCount, 1)), 1, int.MaxValue);
                    break;
                default:
                    // Flexible grids have no fixed shape to compute from, so no scrolling happens.
                    return;
            }

            // For example, IconIndex 7 with 3 columns gives nX 1 and nY 2. With nRow 3 that is
            // horizontal 1/3 and vertical 1-2/3=1/3, where vertical is inverted because 1 means
            // the top.
            int nX = inIcon.IconIndex % nCol;
            int nY = inIcon.IconIndex / nCol;

            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp((float)(nX - 0) / (float)nCol, 0, 1);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1 - ((float)(nY - 0) / (float)nRow), 0, 1);
        }

        public void RefreshStatus()
        {
            if (Icons == null)
            {
                return;
            }
            for (int i = 0, nCount = Icons.Count; i < nCount; ++i)
            {
                Icons[i].RefreshStatus();
            }
        }
    }
}
