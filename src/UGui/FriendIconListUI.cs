/*
 * Friend selection list. Refresh fills pooled FriendIcon children of Container from one hashtable
 * per friend, shuffles their order, and restores focus to the friend whose ID was focused before,
 * or else to the first icon. Focus is tracked both as the icon and as its FriendID, so it can be
 * found again after the icons are refilled. A separate remove entry clears the focus. Clicking the
 * focused icon, or clicking the remove entry while nothing is focused, confirms the open
 * PrepareFriendPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex;
using System.Collections;

namespace UGui
{
    public class FriendIconListUI : MonoBehaviour
    {
        #region Field

        public FriendIcon IconPrefab;

        public Transform ObjectRemove;

        public Transform RemoveFocus;

        public GameObject Container;

        public UnityEngine.UI.ScrollRect ScrollRect;

        public Action<FriendIcon> OnIconSelectedCallback;
        #endregion Field

        #region Property
        public string FocusFriend
        {
            get; private set;
        }

        public FriendIcon FocusIcon
        {
            get; private set;
        }

        public List<FriendIcon> Icons
        {
            get; protected set;
        }

        public List<unitCharacter> Datas
        {
            get; protected set;
        }
        #endregion Property

        #region Public
        public FriendIcon SetFocus(FriendIcon inIcon)
        {
            FocusIcon = inIcon;
            // The ID is kept so GetFocusIcon can find the same friend's icon after a later
            // Refresh.
            FocusFriend = inIcon == null ? string.Empty : inIcon.FriendID;

            // Icons must already be set by Refresh. Each icon is updated, so only the chosen one
            // ends up focused.
            foreach (FriendIcon item in this.Icons)
            {
                if (item != null)
                {
                    item.SetFocus(item == FocusIcon);
                }
            }

            // RemoveFocus marks the remove entry as selected while no friend is focused.
            UIHelper.SetActive(this.RemoveFocus, FocusIcon == null);
            return FocusIcon;
        }

        public FriendIcon GetFocusIcon()
        {
            if (Icons == null)
            {
                return null;
            }

            foreach (FriendIcon item in Icons)
            {
                if (item != null && item.FriendID == FocusFriend)
                    return item;
            }

            return null;
        }

        public void Refresh(Hashtable[] inHashTable)
        {
            // Null or empty input leaves the list and the focus untouched.
            if (inHashTable == null || inHashTable.Length == 0)
            {
                return;
            }

            Icons = this.Container.GetComponentsInChildren(this.IconPrefab, inHashTable.Length);

            for (int i = 0, max = Icons.Count; i < max; i++)
            {
                Icons[i].Refresh(inHashTable[i]);
                // Each icon moves to a random sibling index from 0 to count minus one, which
                // shuffles the displayed order on each refresh.
                Icons[i].transform.SetSiblingIndex(UnityEngine.Random.Range(0, max));
            }

            if (this.ObjectRemove != null)
            {
                // The remove entry is placed before the shuffled icons, which is why the first
                // friend is child 1 below.
                this.ObjectRemove.SetAsFirstSibling();
            }

            UIHelper.SetActive(this.Container, false);
            UIHelper.SetActive(this.Container, true);

            if (this.Icons.Count > 0)
            {
                FriendIcon focusIcon = GetFocusIcon();

                if (focusIcon == null)
                {
                    // With no remembered friend, the first icon is focused: child 1 after the
                    // remove entry at index 0, or child 0 when there is no remove entry.
                    this.SetFocus(this.Container.transform.GetChild(this.ObjectRemove != null ? 1 : 0).GetComponent<FriendIcon>());
                    this.ScrollToIcon(null);
                }
                else
                {
                    SetFocus(focusIcon);
                    this.ScrollToIcon(focusIcon);
                }
            }
            else
            {
                SetFocus(null);
            }
        }

        public void HideList()
        {
            this.Container.GetComponentsInChildren<FriendIcon>(this.IconPrefab, 0);
        }

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            UIAudioHelper.Play(eAudioType.Select);

            this.Container.SortChilds<FriendIcon, unitCharacter>(inSortOption, inSortDir);

            if (this.ObjectRemove != null)
            {
                // After sorting, the remove entry goes to the end instead of the front.
                this.ObjectRemove.SetAsLastSibling();
            }
        }

        public void OnIconClicked(FriendIcon inIcon)
        {
            // A second click on the focused icon confirms the panel instead of selecting it again.
            if (this.FocusIcon == inIcon)
            {
                this.CloseFriendPanel();
                return;
            }

            this.SetFocus(inIcon);

            if (OnIconSelectedCallback != null)
            {
                OnIconSelectedCallback(inIcon);
            }
        }

        public void OnRemoveClicked()
        {
            // With nothing focused, the remove entry acts as a confirm; otherwise it only clears
            // the focus.
            if (this.FocusIcon == null)
            {
                this.CloseFriendPanel();
                return;
            }

            this.SetFocus(null);
        }

        /// <summary>
        /// 移動到特定Icon的位置
        /// </summary>
        /// <param name="inIcon">要被移動到的 Icon</param>
        public void ScrollToIcon(FriendIcon inIcon)
        {
            if (this.ScrollRect == null)
            {
                return;
            }

            RectTransform containerRect = this.Container.GetComponent<RectTransform>();
            // With no icon given, the scroll target is the remove entry's focus marker.
            RectTransform iconRect = inIcon != null ? inIcon.GetComponent<RectTransform>() : this.RemoveFocus.GetComponent<RectTransform>();

            // Positions become normalized scroll values. An icon at x = 300 in a container 1200
            // wide gives 0.25, and an icon at y = -200 in a container 1000 high gives 1 - 0.2 =
            // 0.8, since a vertical value of 1 is the top.
            this.ScrollRect.horizontalNormalizedPosition = iconRect.anchoredPosition.x / containerRect.GetWidth();
            this.ScrollRect.verticalNormalizedPosition = 1.0f - 
                ( - iconRect.anchoredPosition.y / containerRect.GetHeight() );
        }

        public void CloseFriendPanel()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Confirming is passed to PrepareFriendPanel and does nothing when that panel is not
            // found.
            PrepareFriendPanel panel = CanvasControl.Instance.FindPanel<PrepareFriendPanel>();
            if (panel != null)
            {
                panel.OnConfirmClick();
            }
        }
        #endregion Public
    }
}
