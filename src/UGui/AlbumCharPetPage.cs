/*
 * Pet tab of the character album. It loads the pet id list once and keeps it until destroy, builds
 * one icon per id in pet mode, and lets AlbumHelper choose the pet shown in the detail. The
 * progress text compares the player's owned character count with the icon count. Clicking an icon
 * shows that pet's detail and moves the focus highlight to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumCharPetPage : MonoBehaviour 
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
            // 夥伴列表
            if (mIdList == null) { mIdList = AlbumPetTableData.GetIdList(); }
            
            // The loop indexes mIdList by position, so it relies on this list having no more
            // entries than mIdList.
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, mIdList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].Refresh(mIdList[i], true);
            }

            SetDetail(ZalviMex.AlbumHelper.GetPetCharacter());

            // 最上層為收集人數
            int _nowCount = ManagerSave.Player.Characters.Count;
            int _allCount = IconList.Count;
            UIHelper.SetText(
                ProgressText, 
                _nowCount < _allCount ?
                string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectProgress"), _nowCount, _allCount ):
                string.Format(LocalizeManager.Instance.GetMessage("AlbumPanel_CollectComplete"), _nowCount ));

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
            // bPet defaults to true, so the detail checks ownership and cycles through the full
            // pet action list.
            if (CharDetail != null) { CharDetail.Refresh(inID); }

            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].Focus(IconList[i].CharID == inID);
            }
        }
        #endregion
    }
}
