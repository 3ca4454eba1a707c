/*
 * List of every team combo from game data, one AlbumComboUnit per combo under Container. After
 * each refresh, units without a pending prize are moved to the end of the sibling order, so
 * complete, unclaimed combos come first. Progress counts claimed combo flags against the total,
 * and the scroll view is reset to the top. GetFirstTeam and GetFistUnit read Container's first
 * child, so they depend on this ordering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumComboList : MonoBehaviour
    {
        #region UI Element
        public GameObject Container;
        public AlbumComboUnit ComboUnit;
        public Text ProgressText;
        public ScrollRectRefreshEffect ScrollEffect;
        public ScrollRect MyScrollRect;
        #endregion

        private List<AlbumComboUnit> UnitList;

        public void Refresh()
        {
            List<baseAlbumTeam> albumList = ManagerData.GameData.GetAlbumList();
            // The loop indexes albumList by position, so it relies on this list having no more
            // entries than albumList.
            UnitList = Container.GetComponentsInChildren<AlbumComboUnit>(ComboUnit, albumList.Count);
            for (int i = 0; i < UnitList.Count; i += 1)
            {
                // true means complete and not yet claimed. Moving the others to the end one by one
                // keeps relative order: A(pending), B, C(pending), D becomes A, C, B, D.
                bool nNoLock = UnitList[i].Refresh(albumList[i]);
                if (!nNoLock)
                    UnitList[i].transform.SetAsLastSibling();
            }
            UpdateCollectProgress();
            PlayRefreshEffect();
        }

        public void RefreshStatus()
        {
            // Does nothing before the first Refresh has built the units.
            if (UnitList == null) { return; }
            for (int i = 0; i < UnitList.Count; i += 1)
            {
                bool nNoLock = UnitList[i].OnRefresh();
                if (!nNoLock)
                    UnitList[i].transform.SetAsLastSibling();
            }

            // Switching Container off and on again after the reorder runs OnDisable and OnEnable
            // on it and its active children.
            UIHelper.SetActive(Container, false);
            UIHelper.SetActive(Container, true);

            UpdateCollectProgress();
            PlayRefreshEffect();
        }

        /// <summary>
        /// 現在階段最前面可領取獎勵的訊息
        /// </summary>
        /// <returns></returns>
        public baseAlbumTeam GetFirstTeam()
        {
            // Returns null when there are no units; otherwise it returns the first child's combo.
            if (UnitList == null || UnitList.Count == 0) { return default(baseAlbumTeam); }
            return Container.transform.GetChild(0).GetComponent<AlbumComboUnit>().IconData;
        }

        public AlbumComboUnit GetFistUnit()
        {
            // There is no empty check here, so Container must have at least one child.
            return Container.transform.GetChild(0).GetComponent<AlbumComboUnit>();
        }

        public void SetFocus(AlbumComboUnit inUnit)
        {
            if (UnitList == null) { return; }

            for (int i = 0; i < UnitList.Count; i++)
            {
                UnitList[i].Focus(UnitList[i] == inUnit);
            }
        }
        #region Private Methods
        void UpdateCollectProgress()
        {
            // 最上層為收集人數
            List<baseAlbumTeam> albumList = ManagerData.GameData.GetAlbumList();
            // Progress counts claimed combos from the saved flags, not merely completed ones.
            int nowCount = ManagerSave.Flags.GetAlbumFlagCount(eAlbumType.Combo);
            int allCount = albumList.Count;
            UIHelper.SetText(
                    ProgressText,
                     nowCount < allCount ?
                     string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), nowCount, allCount) :
                     string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), nowCount));
        }

        void PlayRefreshEffect()
        {
            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }

            if (MyScrollRect != null)
            {
                // In a ScrollRect, a normalized vertical position of 1 is the top.
                MyScrollRect.verticalNormalizedPosition = 1.0f;
            }
        }

        #endregion
    }
}
