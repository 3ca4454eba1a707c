using System.Collections.Generic;
using System.Linq;
using Obrivel;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// One chat channel's view: the lines in Container (news, other players' and the player's own,
    /// each made from its template and given its ChatNetworkData), the bar that marks where unread
    /// lines start, and the input. A channel polls the server itself; the newest line's time is
    /// kept in PlayerPrefs under LastReadChatTimeKey.
    /// </summary>
    public class ChatChannelBase : MonoBehaviour, IChatChannel
    {
        public const int MessageMaxLength = 128;
        /// <summary>
        /// At most this many lines, so a message may hold MessageNewLineLimit - 1 newlines.
        /// </summary>
        public const int MessageNewLineLimit = 7;

        public ScrollRect ChatScrollRect;
        public GameObject SeparateObj;
        public GameObject Container;

        /// <summary>The templates of a news line, another player's line and the player's own.</summary>
        public ChatBaseUI ChatNews;
        public ChatBaseUI ChatMember;
        public ChatPlayerUI ChatPlayer;

        public InputField InputUI;
        public Button SendMsgButton;

        public bool EnableAutoUpdate = true;
        public float AutoRefreshTime = 5f;

        protected List<BaseChildComponent> Datas;

        /// <summary>
        /// Serial number of the newest line received; the next poll asks for newer ones.
        /// </summary>
        protected int mLastSID;

        /// <summary>
        /// The player's own lines shown at sending, so the same lines from the next poll are not
        /// shown twice.
        /// </summary>
        protected List<ChatNetworkData> PlayerTempChat;

        protected virtual string LastReadChatTimeKey
        {
            get { return "ChatLastReadTime"; }
        }

        /// <summary>
        /// Whether the view is scrolled to the newest line (at the bottom).
        /// </summary>
        protected bool IsScrollOnButton
        {
            get { return ChatScrollRect == null || ChatScrollRect.verticalNormalizedPosition <= 0.01f; }
        }

        void OnDisable()
        {
            // A hidden channel stops polling; Refresh starts it again.
            CancelInvoke();
        }

        /// <summary>
        /// Makes the list ready; the channels then ask the server for their lines.
        /// </summary>
        public virtual void Refresh()
        {
            CancelInvoke();
            ClearList();
        }

        public virtual void SendMessageToServer()
        {
        }

        /// <summary>
        /// A message may be sent when it is not empty and within MessageMaxLength characters and
        /// MessageNewLineLimit lines; otherwise the player is told the limits.
        /// </summary>
        protected bool CheckStringVaild(string inMsg)
        {
            if (string.IsNullOrEmpty(inMsg))
            {
                return false;
            }
            if (inMsg.StringLength() > MessageMaxLength || inMsg.ContainsCount("\n") > MessageNewLineLimit - 1)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                    string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_ChatMsgLimit"), MessageMaxLength, MessageNewLineLimit), null);
                return false;
            }
            return true;
        }

        protected void GALog(string inAction, string inLabel)
        {
            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent("Chat", inAction, inLabel);
        }

        /// <summary>
        /// Makes the list ready and hides the unread bar.
        /// </summary>
        protected void ClearList()
        {
            PrepareList();
            UIHelper.SetActive(SeparateObj, false);
        }

        /// <summary>
        /// The first time, the placeholder children of Container are hidden; later the lines stay.
        /// </summary>
        private void PrepareList()
        {
            if (Datas == null)
            {
                Transform refTransform = Container.transform;
                for (int i = 0; i < refTransform.childCount; ++i)
                {
                    UIHelper.SetActive(refTransform.GetChild(i), false);
                }
                Datas = new List<BaseChildComponent>();
            }
            if (PlayerTempChat == null)
            {
                PlayerTempChat = new List<ChatNetworkData>();
            }
        }

        /// <summary>
        /// Adds the lines oldest first. With bShowSepBar the unread bar is put before the first
        /// line newer than the last read time, which then becomes the newest line's time.
        /// </summary>
        protected void UpdateList(List<ChatNetworkData> inChats, bool bShowSepBar)
        {
            PrepareList();
            List<ChatNetworkData> chats = inChats.OrderBy(x => x.MessageTime).ToList();
            for (int i = 0; i < chats.Count; i++)
            {
                ChatNetworkData chat = chats[i];
                if (chat.ChatKind == eChatKind.News)
                {
                    AddLine(ChatNews, chat);
                }
                else if (chat.IsPlayerChat)
                {
                    if (PlayerTempChat.Find(x => x.sno == chat.sno && x.time == chat.time) != null)
                    {
                        continue;
                    }
                    AddLine(ChatPlayer, chat);
                }
                else
                {
                    AddLine(ChatMember, chat);
                }
            }

            if (chats.Count > 0)
            {
                if (bShowSepBar)
                {
                    UpdateSeperateBar();
                }
                PlayerPrefs.SetString(LastReadChatTimeKey, chats[chats.Count - 1].time);
            }
        }

        /// <summary>
        /// Takes every line off the list, so that the lines of another chat can follow from the
        /// first serial number.
        /// </summary>
        protected void RemoveLines()
        {
            PrepareList();
            foreach (BaseChildComponent line in Datas)
            {
                Destroy(line.gameObject);
            }
            Datas.Clear();
            PlayerTempChat.Clear();
            mLastSID = 0;
            UIHelper.SetActive(SeparateObj, false);
        }

        /// <summary>
        /// Shows the player's sent line at once; it counts as read.
        /// </summary>
        protected void UpdatePlayerMsg(ChatNetworkData inChat)
        {
            PrepareList();
            AddLine(ChatPlayer, inChat);
            PlayerTempChat.Add(inChat);
            PlayerPrefs.SetString(LastReadChatTimeKey, inChat.time);
        }

        protected void ScrollToButton()
        {
            if (ChatScrollRect != null)
            {
                ChatScrollRect.verticalNormalizedPosition = 0f;
            }
        }

        private void AddLine(BaseChildComponent inTemplate, ChatNetworkData inChat)
        {
            BaseChildComponent line = Instantiate(inTemplate, Container.transform, false);
            line.transform.SetAsLastSibling();
            UIHelper.SetActive(line, true);
            line.SetData(inChat);
            Datas.Add(line);
        }

        private void UpdateSeperateBar()
        {
            string lastReadTime = PlayerPrefs.GetString(LastReadChatTimeKey);
            if (string.IsNullOrEmpty(lastReadTime))
            {
                return;
            }
            System.DateTime lastTime = DateTimeHelper.GetDateTime(lastReadTime);
            for (int i = 0; i < Datas.Count; ++i)
            {
                if (((ChatNetworkData)Datas[i].Data).MessageTime > lastTime)
                {
                    int sepIdx = Datas[i].transform.GetSiblingIndex();
                    SeparateObj.transform.SetSiblingIndex(Mathf.Clamp(sepIdx - 1, 0, sepIdx));
                    UIHelper.SetActive(SeparateObj, true);
                    break;
                }
            }
        }
    }
}
