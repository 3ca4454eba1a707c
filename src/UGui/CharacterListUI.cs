/*
 * Builds and manages a grid of CharacterIcon objects for a list of characters. The Refresh
 * overloads fill the grid from a given list or from the saved characters, reuse children of
 * Container, and mark selected and "up" icons by DataID. They then set up SortUi and sort.
 * FocusIcon and FocusCharacter track the focus. Clicks go through OnIconClicked, which focuses the
 * icon, clears its new flag and forwards it to OnIconSelectedCallback. ScrollToIcon turns an
 * icon's index into normalized scroll positions for grids with a fixed column or row count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    /// <summary>
    /// 角色選單
    /// </summary>
    public class CharacterListUI : MonoBehaviour
    {
        public CharacterIcon IconPrefab;
        public Transform ObjectRemove;
        public GameObject Container;
        public ScrollRect ScrollRect;
        public SortUI SortUi;

        /// <summary>
        /// Assigned by the owning page and called from OnIconClicked after the focus is updated.
        /// </summary>
        public Action<CharacterIcon> OnIconSelectedCallback;

        public unitCharacter FocusCharacter { get; protected set; }
        public CharacterIcon FocusIcon { get; private set; }
        public List<CharacterIcon> Icons { get; protected set; }
        public List<unitCharacter> Datas { get; protected set; }

        /// <summary>
        /// Cached from the prefab's name on first use. Icons are renamed to this name plus "_" plus
        /// their position.
        /// </summary>
        private string _prefabName = string.Empty;

        /// <summary>
        /// 設定焦點角色
        /// </summary>
        /// <param name="inCharacter"></param>
        public CharacterIcon SetFocus( unitCharacter inCharacter, bool inAutoScrollTo = false )
        {
            // The icon is matched by Data reference. FocusCharacter comes from the found icon, so
            // it is null when the character is not listed.
            FocusIcon = GetIcon( inCharacter );
            FocusCharacter = FocusIcon == null ? null : FocusIcon.Character;

            // Icons must already be filled by a Refresh call, because it is iterated without a
            // null check.
            foreach( CharacterIcon lvIcon in Icons )
            {
                lvIcon.SetFocus( lvIcon == FocusIcon );
            }

            if( FocusIcon != null && inAutoScrollTo )
            {
                ScrollToIcon( FocusIcon );
            }

            return FocusIcon;
        }

        /// <summary>
        /// 設定選取
        /// </summary>
        /// <param name="inCharacter"></param>
        public void SetSelect( unitCharacter inCharacter, bool inOnOff )
        {
            CharacterIcon lvIcon = GetIcon( inCharacter );
            if( lvIcon == null )
            {
                return;
            }

            lvIcon.Selected = inOnOff;
        }

        /// <summary>
        /// 設定選取
        /// </summary>
        /// <param name="inCharacterId"></param>
        public void SetSelect( int inCharacterId, bool inOnOff )
        {
            CharacterIcon lvIcon = GetIcon( inCharacterId );
            if( lvIcon == null )
            {
                return;
            }

            lvIcon.Selected = inOnOff;
        }

        /// <summary>
        /// 取得角色Icon
        /// </summary>
        /// <param name="inCharacter"></param>
        /// <returns></returns>
        public CharacterIcon GetIcon( unitCharacter inCharacter )
        {
            if( Icons == null || Icons.Count == 0 )
            {
                return null;
            }

            // Matches the Data reference, not the ID, so a different object with the same DataID
            // is not found.
            return Icons.Find( x => x.Data == inCharacter );
        }

        /// <summary>
        /// 取得角色Icon
        /// </summary>
        /// <param name="inCharacterId"></param>
        /// <returns></returns>
        public CharacterIcon GetIcon( int inCharacterId )
        {
            if( Icons == null || Icons.Count == 0 )
            {
                return null;
            }

            // Matches by DataID, unlike the overload above.
            return Icons.Find( x => x.Character.DataID == inCharacterId );
        }

        public void Resort( Canvas inCanvas )
        {
            // Requires Icons from an earlier Refresh.
            foreach( var lvIcon in Icons )
                lvIcon.Resort( inCanvas );
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="inSelectedList"></param>
        public void Refresh( List<int> inSelectedList )
        {
            // Datas is updated only by the overloads that load ManagerSave.Player.Characters.
            Datas = ManagerSave.Player.Characters;
            Refresh( Datas, inSelectedList );
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="inDatas"></param>
        /// <param name="inSelectedList"></param>
        public void Refresh( List<unitCharacter> inDatas, List<int> inSelectedList )
        {
            Refresh( inDatas, inSelectedList, null );
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="inSelectedList"></param>
        /// <param name="inUpList"></param>
        public void Refresh( List<int> inSelectedList, List<int> inUpList )
        {
            Datas = ManagerSave.Player.Characters;
            Refresh( Datas, inSelectedList, inUpList );
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="inDatas"></param>
        /// <param name="inSelectedList"></param>
        /// <param name="inUpList"></param>
        public void Refresh( List<unitCharacter> inDatas, List<int> inSelectedList, List<int> inUpList )
        {
            if( string.IsNullOrEmpty( _prefabName ) )
            {
                _prefabName = IconPrefab.name;
            }

            // Works on copies, so the caller's lists are not altered. Null becomes an empty list,
            // and entries equal to 0 are dropped.
            var lvSelectedList = inSelectedList == null ? new List<int>() : new List<int>( inSelectedList );
            lvSelectedList.RemoveAll( x => x == 0 );
            var lvUpList = inUpList == null ? new List<int>() : new List<int>( inUpList );
            lvUpList.RemoveAll( x => x == 0 );

            // The loop indexes the result from 0 up to inDatas.Count - 1, so it must hold at least
            // that many icons.
            Icons = Container.GetComponentsInChildren( IconPrefab, inDatas.Count );
            for( int i = 0; i < inDatas.Count; ++i )
            {
                CharacterIcon lvIcon = Icons[i];
                unitCharacter lvCharacter = inDatas[i];

                lvIcon.Refresh( lvCharacter );
                // Selection and the "up" flag are both decided by membership of the icon's DataID
                // in the filtered lists.
                lvIcon.Selected = lvSelectedList.Contains( lvIcon.Character.DataID );
                lvIcon.ShowUp = lvUpList.Contains( lvIcon.Character.DataID );

                // Names follow the data order and are assigned before sorting, so after DoSort the
                // names no longer match sibling order.
                lvIcon.name = _prefabName + "_" + i;
            }

            // The sort UI is reinitialized and its callback reassigned on every refresh. DoSort
            // then orders the icons right away.
            SortUi.Initial( ESortType.SortCharacter );
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.gameObject.SetActive( true );
            SortUi.DoSort();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="inDatas"></param>
        public void RefreshSortCustom( List<unitCharacter> inDatas, List<int> inSelectedList, SortOption inOption, ESortDirection inDirection )
        {
            if( string.IsNullOrEmpty( _prefabName ) )
            {
                _prefabName = IconPrefab.name;
            }

            var lvSelectedList = inSelectedList == null ? new List<int>() : new List<int>( inSelectedList );
            lvSelectedList.RemoveAll( x => x == 0 );

            Icons = Container.GetComponentsInChildren( IconPrefab, inDatas.Count );
            for( int i = 0; i < inDatas.Count; ++i )
            {
                CharacterIcon lvIcon = Icons[i];
                unitCharacter lvCharacter = inDatas[i];

                lvIcon.Refresh( lvCharacter );
                lvIcon.Selected = lvSelectedList.Contains( lvIcon.Character.DataID );

                lvIcon.name = _prefabName + "_" + i;
            }

            // Sorts once with the given option and direction. SortUi and the ShowUp flags are left
            // untouched.
            Container.SortChilds<CharacterIcon, unitCharacter>( inOption, inDirection, false );
        }
        /// <summary>
        /// 隱藏列表
        /// </summary>
        public void HideList()
        {
            Container.GetComponentsInChildren( IconPrefab, 0 );
        }

        /// <summary>
        /// 換排序時
        /// </summary>
        /// <param name="inSortOption"></param>
        /// <param name="inSortDir"></param>
        public void OnSortClicked( SortOption inSortOption, ESortDirection inSortDir )
        {
            // After the children are reordered, ObjectRemove is moved to the first sibling
            // position so it stays at the top of the grid.
            Container.SortChilds<CharacterIcon, unitCharacter>( inSortOption, inSortDir, false );

            if( ObjectRemove != null )
                ObjectRemove.SetAsFirstSibling();
        }

        /// <summary>
        /// 選取物件時
        /// </summary>
        /// <param name="inIcon"></param>
        public void OnIconClicked( CharacterIcon inIcon )
        {
            // Focus and the new-character flag are updated before the callback, so the callback
            // sees the new state.
            SetFocus( inIcon.Character );

            if( inIcon.Character != null )
            {
                ManagerSave.Player.RemoveNewCharacter( inIcon.Character.DataID );
                inIcon.RefreshNewFlag();
            }

            if( OnIconSelectedCallback != null )
            {
                OnIconSelectedCallback( inIcon );
            }
        }

        /// <summary>
        /// 滾動到某個Icon上
        /// </summary>
        /// <param name="inIcon"></param>
        public void ScrollToIcon( CharacterIcon inIcon )
        {
            if( ScrollRect == null || inIcon == null || Container == null )
            {
                return;
            }

            // Only a GridLayoutGroup on Container can be used to work out rows and columns.
            GridLayoutGroup lvGridLayoutGroup = Container.GetComponent<GridLayoutGroup>();
            if( lvGridLayoutGroup == null )
            {
                return;
            }

            int lvChildCount = Icons.Count;
            int lvHorizontalSplit = 1;
            int lvVerticalSplit = 1;

            switch( lvGridLayoutGroup.constraint )
            {
                // For example, 18 icons in 4 columns give a horizontal split of 4 and a vertical
                // split of 4. Icon index 9 then lands on column 1 and row 2, which gives
                // horizontal 0.25 and vertical 1 - 2/4 = 0.5.
                case GridLayoutGroup.Constraint.FixedColumnCount:
                    {
                        // 直的列表 固定欄位數量
                        lvHorizontalSplit = Mathf.Clamp( lvGridLayoutGroup.constraintCount, 1, int.MaxValue );
                        // Rows are icon count divided by columns rounded up, minus one, and at least 1,
                        // e.g. 18 icons in 4 columns gives 4 steps for the vertical position.
                        lvVerticalSplit = Mathf.Clamp( Mathf.CeilToInt( lvChildCount / (float)lvHorizontalSplit ) - 1, 1, int.MaxValue );
                        break;
                    }
                case GridLayoutGroup.Constraint.FixedRowCount:
                    {
                        // 水平列表 固定列數量
                        lvVerticalSplit = Mathf.Clamp( lvGridLayoutGroup.constraintCount - 1, 1, int.MaxValue );
                        // For example, 9 icons in 2 rows give a vertical split of 1 and a
                        // horizontal split of ceil(9/2) = 5. Icon index 7 then gives X 2 and Y 1,
                        // which means horizontal 0.4 and vertical 0.
                        lvHorizontalSplit = Mathf.Clamp( Mathf.CeilToInt( lvChildCount / (float)Mathf.Max( lvGridLayoutGroup.constraintCount, 1 ) ), 1, int.MaxValue );
                        break;
                    }
                // A flexible grid leaves the scroll position unchanged.
                default:
                    {
                        // 不支援其他模式
                        return;
                    }
            }

            // The index is split row by row, using the horizontal split as the row width.
            int lvOffsetX = ( inIcon.IconIndex ) % lvHorizontalSplit;
            int lvOffsetY = ( inIcon.IconIndex ) / lvHorizontalSplit;

            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp( lvOffsetX / (float)lvHorizontalSplit, 0.0f, 1.0f );
            // Vertical position 1 is the top of a ScrollRect, so the row offset is subtracted from
            // 1 and the result is clamped to 0 to 1.
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp( 1.0f - ( lvOffsetY / (float)lvVerticalSplit ), 0.0f, 1.0f );
        }
    }
}
