/*
 * Lets the player pick one friend: BeforeOpen builds a sortable row per friend, and the chosen
 * player ID is handed on close to the callback set through Refresh. Confirming with a row records
 * its PlayerId; closing any other way reports an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UGui
{
    public class SelectFriendPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SelectFriendPanel";
        public SortUI SortUi;
        public GameObject Container;
        public GeneralFriendInfo FriendPrefab;
        protected List<GeneralFriendInfo> Datas = null;

        /// <summary>
        /// Empty until a row is confirmed; Refresh resets it for each use.
        /// </summary>
        string m_SelectedPlayerId = string.Empty;
        System.Action<string> m_Callback = null;

        void OnDestroy()
        {
            m_Callback = null;
            Datas = null;
        }

        public override void BeforeOpen()
        {
            // Rows are paired with friends by index, then sorted with the friend sort options.
            List<FriendInfoData> friendList = ManagerSave.Player.GetPlayerFriends();
            Datas = Container.GetComponentsInChildren<GeneralFriendInfo>(FriendPrefab, friendList.Count);
            for (var i = 0; i < Datas.Count; i++)
            {
                Datas[i].Refresh(friendList[i], null, null);
            }

            SortUi.Initial(ESortType.SortFriend);
            SortUi.OnSortCallback = OnSortClicked;
            SortUi.DoSort();
        }

        /// <summary>
        /// Call before the panel closes; the callback is stored and later invoked at most once.
        /// </summary>
        public void Refresh(System.Action<string> inCallback) 
        {
            m_SelectedPlayerId = string.Empty;
            m_Callback = inCallback;
        }

        public override void OnBackButtonClicked()
        {
        }

        protected override void ParticleRendererResort()
        {
        }

        public override void ClosePanel(System.Action inCallback = null)
        {
            // The callback is cleared after the call so a repeated close doesn't report twice.
            if (m_Callback != null)
            {
                m_Callback(m_SelectedPlayerId);
                m_Callback = null;
            }

            base.ClosePanel(inCallback);
        }

        public void OnButtonConfirmClicked(GeneralFriendInfo inIcon)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // A null row leaves the selection empty, which the callback receives just like a
            // close.
            if (inIcon != null)
            {
                m_SelectedPlayerId = inIcon.PlayerId;
            }

            ClosePanel();
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            ClosePanel();
        }

        #region Board

        public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // Options without a name are ignored.
            if (string.IsNullOrEmpty(inSortOption.Name))
            {
                return;
            }

            if (Container != null)
            {
                Container.gameObject.SortChilds<GeneralFriendInfo, FriendInfoData>(inSortOption, inSortDir);
            }
        }
        #endregion
    }
}
