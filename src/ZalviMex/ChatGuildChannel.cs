using System.Collections.Generic;
using UGui;
using Util;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// The guild's chat in ChatPanel: the guild's news and chat lines (guild/getNews), and the
    /// player's messages to the guild (guild/Chat). It shares the last read time with the guild
    /// screen's chat page.
    /// </summary>
    public class ChatGuildChannel : ChatChannelBase
    {
        protected string mLastChatTime = string.Empty;

        protected override string LastReadChatTimeKey
        {
            // The key of the guild screen's chat page, so both mark the same lines as read.
            get { return "LastReadTime"; }
        }

        public override void Refresh()
        {
            base.Refresh();
            SendGuildChatRequestToServer(true, true);

            FrameworkManager.GetFramework<RenewManager>().SendRenewData("RenewChatClear", new RenewData());
        }

        public override void SendMessageToServer()
        {
            string msg = UIHelper.GetText(InputUI);
            if (CheckStringVaild(msg) == false)
            {
                return;
            }

            UIHelper.SetInteractable(SendMsgButton, false);

            ManagerConnect.Guild.SendMyChatMsg(msg, (ret, response) =>
            {
                UIHelper.SetInteractable(SendMsgButton, true);
                if (ret == false)
                {
                    return;
                }

                ChatNetworkData newMsg = new ChatNetworkData()
                {
                    time = response.time,
                    sno = response.sid,
                    kind = 2,
                    player_id = ManagerSave.Player.PlayerID,
                    msg = msg,
                };
                UpdatePlayerMsg(newMsg);
                ScrollToButton();

                UIHelper.SetText(InputUI, string.Empty);

                GALog("SendMsgToGuild", string.Empty);
            });
        }

        /// <summary>
        /// Asks for the lines after the newest one seen; while auto update is on, asks again
        /// AutoRefreshTime after each reply.
        /// </summary>
        void SendGuildChatRequestToServer(bool bConnecting, bool bShowSepBar)
        {
            if (isActiveAndEnabled == false)
            {
                return;
            }

            ManagerConnect.Guild.RequestChat(mLastSID, mLastChatTime, (ret, response) =>
            {
                if (ret == false)
                {
                    return;
                }

                List<ChatNetworkData> chats = response.ItsNews.ConvertAll(x => new ChatNetworkData(x));
                if (chats.Count > 0)
                {
                    bool atBottom = IsScrollOnButton;
                    UpdateList(chats, bShowSepBar);
                    // The newest line is the cursor of the next request.
                    chats.Sort((a, b) => a.MessageTime.CompareTo(b.MessageTime));
                    ChatNetworkData last = chats[chats.Count - 1];
                    mLastSID = last.sno;
                    mLastChatTime = last.time;

                    if (bShowSepBar || atBottom)
                    {
                        ScrollToButton();
                    }
                }

                if (EnableAutoUpdate)
                {
                    Invoke("SendGuildChatRequestToServerHide", AutoRefreshTime);
                }
            }, bConnecting);
        }

        void SendGuildChatRequestToServerHide()
        {
            SendGuildChatRequestToServer(false, false);
        }
    }
}
