using UGui;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// Chat with one friend in ChatPanel (chat/getFriendChat, chat/friendChat). FriendId is the
    /// friend chatted with; with none chosen the channel shows nothing and sends nothing.
    /// </summary>
    public class ChatFriendChannel : ChatChannelBase
    {
        public string FriendId;

        protected override string LastReadChatTimeKey
        {
            get { return "ChatFriendLastReadTime_" + FriendId; }
        }

        public override void Refresh()
        {
            base.Refresh();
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

            ManagerConnect.ConnectChat.RequestFriendChatMsg(FriendId, mLastSID, (ret, response) =>
            {
                if (ret == false)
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
