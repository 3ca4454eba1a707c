/*
 * Enemy tab of the character album. It loads the enemy id list once and keeps it until destroy,
 * then builds one icon per id and counts how many are unlocked. It picks the detail character
 * through AlbumHelper from the built icons and writes the progress text. Clicking an icon shows
 * that enemy's detail and moves the focus highlight to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumCharEnemyPage : MonoBehaviour
    {
        #region UI Element
        public GameObject Container;
        public AlbumComboIcon IconTemplate;
        public AlbumCharDetail CharDetail;
        public Text ProgressText;
        public ScrollRectRefreshEffect ScrollEffect;
        #endregion

        #region Variable
        private List<int> mIdList;
        #endregion

        private List<AlbumComboIcon> IconList;

        private int nowCount = 0;

        #region Monobehavior Methods
        void OnDestroy()
        {
            if (mIdList != null)
            {
                mIdList.Clear();
                mIdList = null;
            }
        }
        #endregion

        #region Public Methods
        public void Refresh()
        {
            // 敵人列表
            if (mIdList == null) { mIdList = AlbumEnemyTableData.GetIdList(); }

            nowCount = 0;
            // The loop indexes mIdList by position, so it relies on this list having no more
            // entries than mIdList.
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, mIdList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                // Icons are refreshed in enemy mode, and each one reports whether it is unlocked;
                // only those add to nowCount.
                if(IconList[i].Refresh(mIdList[i], false))
                {
                    ++nowCount;
                }
            }

            SetDetail(ZalviMex.AlbumHelper.GetEnemyCharacter(IconList));

            // 最上層為收集人數
            int _allCount = IconList.Count;
            // The progress format takes counted and total, for example 12 and 30. Once all icons
            // are unlocked, the completion format takes only the count.
            UIHelper.SetText(
                ProgressText, 
                nowCount < _allCount ?
                string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), nowCount, _allCount ):
                string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), nowCount ));

            // 播放Scrollrect 動畫
            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }

        public void OnIconClick(AlbumComboIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            SetDetail(inIcon.CharID);
        }

        #endregion

        #region Private Methods
        void SetDetail(int inID)
        {
            // false makes the detail apply the enemy unlock rule and limits its action cycle to
            // the enemy list.
            if (CharDetail != null) { CharDetail.Refresh(inID,false); }

            for (int i = 0; i < IconList.Count; i++)
            {
                // Focus goes to every icon whose CharID matches and is removed from all others.
                IconList[i].Focus(IconList[i].CharID == inID);
            }
        }
        #endregion
    }
}
