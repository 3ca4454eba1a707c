using System.Collections.Generic;
using UGui;
using UnityEngine;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// Chat with one friend in ChatPanel (chat/getFriendChat, chat/friendChat). The friends are
    /// listed in FriendContainer (FriendChatUI rows, marked New for those who wrote unread lines:
    /// chat/haveNewFriendChat); a row's detail button or SelectFriendPanel picks the friend chatted
    /// with (FriendId). With none chosen the channel shows no lines and sends nothing.
    /// </summary>
    public class ChatFriendChannel : ChatChannelBase
    {
        public string FriendId;

        public GameObject FriendContainer;
        public FriendChatUI FriendPrefab;

        protected List<FriendChatUI> FriendRows = new List<FriendChatUI>();

        protected override string LastReadChatTimeKey
        {
            get { return "ChatFriendLastReadTime_" + FriendId; }
        }

        public override void Refresh()
        {
            base.Refresh();
            RefreshFriendList();
            SendFriendChatRequestToServer(true, true);
        }

        /// <summary>
        /// One row per friend, the chosen one selected; then the friends with unread lines are
        /// marked.
        /// </summary>
        void RefreshFriendList()
        {
            List<FriendInfoData> friends = ManagerSave.Player.GetPlayerFriends();
            FriendRows = FriendContainer.GetComponentsInChildren<FriendChatUI>(FriendPrefab, friends.Count);
            for (int i = 0; i < FriendRows.Count; i++)
            {
                FriendRows[i].Refresh(friends[i], null, SelectFriend);
                FriendRows[i].Select = friends[i].PlayerID == FriendId;
            }

            ManagerConnect.ConnectChat.RequestHaveNewFriendChat((ret, response) =>
            {
                if (ret == false)
                {
                    return;
                }
                foreach (FriendChatUI row in FriendRows)
                {
                    row.New = row.InfoData.PlayerID != FriendId && response.NewChat.Contains(row.InfoData.PlayerName);
                }
            }, false);
        }

        /// <summary>
        /// Picks the friend in SelectFriendPanel; closing it without a pick keeps the chat as it is.
        /// </summary>
        public void OnButtonSelectFriendClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            SelectFriendPanel panel = CanvasControl.Instance.ShowPanel<SelectFriendPanel>(SelectFriendPanel.Name);
            if (panel != null)
            {
                panel.Refresh(inPlayerId =>
                {
                    if (!string.IsNullOrEmpty(inPlayerId))
                    {
                        SelectFriend(inPlayerId);
                    }
                });
            }
        }

        /// <summary>
        /// Chats with that friend from now on: the lines of the earlier chat go, the friend's are
        /// asked for.
        /// </summary>
        public void SelectFriend(string inPlayerId)
        {
            if (inPlayerId == FriendId)
            {
                return;
            }
            CancelInvoke();
            RemoveLines();
            FriendId = inPlayerId;
            foreach (FriendChatUI row in FriendRows)
            {
                row.Select = row.InfoData.PlayerID == FriendId;
                if (row.Select)
                {
                    row.New = false;
                }
            }
            SendFriendChatRequestToServer(true, true);
        }

        public override void SendMessageToServer()
        {
            if (string.IsNullOrEmpty(FriendId))
            {
                return;
            }
            string msg = UIHelper.GetText(InputUI);
            if (CheckStringVaild(msg) == false)
            {
                return;
            }

            UIHelper.SetInteractable(SendMsgButton, false);

            ManagerConnect.ConnectChat.RequestToFriendChatMsg(FriendId, msg, (ret, response) =>
            {
                UIHelper.SetInteractable(SendMsgButton, true);
                if (ret == false)
                {
                    return;
                }

                ChatNetworkData newMsg = new ChatNetworkData()
                {
                    time = response.time,
                    sno = response.sno,
                    kind = (int)eChatKind.FriendChat,
                    player_id = ManagerSave.Player.PlayerID,
                    msg = msg,
                };
                UpdatePlayerMsg(newMsg);
                ScrollToButton();

                UIHelper.SetText(InputUI, string.Empty);

                GALog("SendMsgToFriend", string.Empty);
            });
        }

        /// <summary>
        /// Asks for the friend's lines after the last serial seen; while auto update is on, asks
        /// again AutoRefreshTime after each reply.
        /// </summary>
        void SendFriendChatRequestToServer(bool bConnecting, bool bShowSepBar)
        {
            if (isActiveAndEnabled == false || string.IsNullOrEmpty(FriendId))
            {
                return;
            }

            string friendId = FriendId;
            ManagerConnect.ConnectChat.RequestFriendChatMsg(friendId, mLastSID, (ret, response) =>
            {
                // A reply for a friend no longer chosen is dropped.
                if (ret == false || friendId != FriendId)
                {
                    return;
                }

                if (response.ChatList.Count > 0)
                {
                    bool atBottom = IsScrollOnButton;
                    UpdateList(response.ChatList, bShowSepBar);
                    mLastSID = response.LastSerailNumber;

                    if (bShowSepBar || atBottom)
                    {
                        ScrollToButton();
                    }
                }

                if (EnableAutoUpdate)
                {
                    Invoke("SendFriendChatRequestToServerHide", AutoRefreshTime);
                }
            }, bConnecting);
        }

        void SendFriendChatRequestToServerHide()
        {
            SendFriendChatRequestToServer(false, false);
        }
    }
}
