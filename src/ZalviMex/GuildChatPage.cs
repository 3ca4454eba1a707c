using Util;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UGui;
using Obrivel;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// Chat page that polls the server for messages after the last seen sid and time, and marks
    /// where unread messages start.
    /// </summary>
    public class GuildChatPage : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the time of the newest message shown, used for the unread bar
        /// and the red-dot check.
        /// </summary>
        public const string LastReadChatTimeKey = "LastReadTime";
        public const int MessageMaxLength = 128;
        /// <summary>
        /// Newline limit counts lines, so at most 6 newline characters pass the check in
        /// OnButtonSendClicked.
        /// </summary>
        public const int MessageNewLineLimit = 7;

        public ScrollRect ChatScrollRect;
		public GameObject SeparateObj;
        public GameObject Container;

        public ChatUnitNews ChatNews;
        public ChatUnitMember ChatMember;
        public ChatUnitPlayer ChatPlayer;

        //Chat input
        public InputField InputUI;
		public Text DisplayInputText;
        public Button SendMsgButton;

        public bool EnableAutoUpdate = false;
        public float AutoRefreshTime = 5f;

        protected List<ChatUnitBase> Datas;

        /// <summary>
        /// Cursor for incremental fetches; both values come from the newest message of the last
        /// batch.
        /// </summary>
        protected int     mLastSID     = 0;
        protected string  mLastChatTime = string.Empty;
        /// <summary>
        /// Own messages already added locally after sending, kept so the same message from the next
        /// poll is not shown twice.
        /// </summary>
        protected List<GuildNews> PlayerTempChat;

        private void OnDestroy()
        {
            Datas = null;
            PlayerTempChat = null;
        }

        private void Start()
        {
            AutoRefreshTime = ManagerData.GameData.GetParameterValue("GuildMessageAutoRefreshTime", AutoRefreshTime);
        }

        /// <summary>
        /// ClearList must run first because it creates Datas and PlayerTempChat, which UpdateList
        /// and UpdateTime use.
        /// </summary>
        public void Refresh()
        {
            ClearList();
            SendChatRequestToServer(true, true);

			var renew = FrameworkManager.GetFramework<RenewManager>();
			renew.SendRenewData("RenewChatClear", new RenewData());
        }

        public void SendChatRequestToServer(bool bConnecting = true, bool bShowSepBar = false)
        {
            // A disabled page stops here, which also ends the polling chain since no new Invoke
            // gets scheduled.
            if (!isActiveAndEnabled)
            {
                return;
            }

            ManagerConnect.Guild.RequestChat(mLastSID, mLastChatTime, (ret, response)=>
            {
                if (!ret)
                {
                    return;
                }

                UpdateList(response.ItsNews, bShowSepBar);

                // Each successful reply schedules the next poll; a failed request schedules none,
                // so polling stops until Refresh is called again.
                if (EnableAutoUpdate)
                {
                    // The method is invoked by name, so renaming SendChatRequestToServerHide
                    // breaks polling silently.
                    Invoke("SendChatRequestToServerHide", AutoRefreshTime);
                }
            }, bConnecting);
        }

        public void CancelAutoUpdateInvoke()
        {
            CancelInvoke();
        }

        private void SendChatRequestToServerHide()
        {
            UpdateTime();
            // Background polls pass false for the connecting flag and never show the separator
            // bar.
            SendChatRequestToServer(false);
        }

        private void UpdateList(List<GuildNews> inNews, bool bShowSepBar = false)
        {
            // Sorted by NewsTime so units are added oldest first and the last entry is the newest,
            // which becomes the fetch cursor.
            inNews = inNews.OrderBy(x => x.NewsTime).ToList();

            var refTransform = Container.transform;

            for (var i = 0; i < inNews.Count; i++)
            {
                var chatUnit = inNews[i];

                switch (chatUnit.ChatKind)
                {
                    case eChatKind.News:
                        {
                            var newsUnit = Instantiate(ChatNews);
                            newsUnit.transform.SetParent(refTransform, false);
                            newsUnit.transform.SetAsLastSibling();

                            newsUnit.SetData(chatUnit);
                            Datas.Add(newsUnit);
                        }
                        break;

                    case eChatKind.Chat:
                        {
                            ChatUnitBase addUnit = null;
                            if (chatUnit.IsPlayerChat)
                            {
                                //是否已經為玩家暫存的Chat消息
                                var tempRet = PlayerTempChat.Find(x => x.sid == chatUnit.sid && x.time == chatUnit.time);
                                if (tempRet != null)
                                {
                                    continue;
                                }

                                addUnit = Instantiate(ChatPlayer);
                            }
                            else
                            {
                                addUnit = Instantiate(ChatMember);
                            }

                            addUnit.transform.SetParent(refTransform, false);
                            addUnit.transform.SetAsLastSibling();

                            addUnit.SetData(chatUnit);
                            Datas.Add(addUnit);
                        }
                        break;

                    default: break;
                }
            }

            // An empty batch leaves the cursor and stored read time unchanged.
            if (inNews.Count > 0)
            {
                var lastIdx = inNews.Count - 1;
                mLastSID = inNews[lastIdx].sid;
                mLastChatTime = inNews[lastIdx].time;

                // The bar has to be placed before the read time is overwritten below, or no
                // message would count as newer.
                if (bShowSepBar)
                {
                    UpdateSeperateBar();
                }

                PlayerPrefs.SetString(LastReadChatTimeKey, inNews[lastIdx].time);
            }
        }

        private void UpdateTime()
        {
            for (var i = 0; i < Datas.Count; ++i)
            {
                Datas[i].UpdateTime();
            }
        }

        /// <summary>
        /// Places the separator just above the first unit newer than the stored read time; with no
        /// stored time, nothing is shown.
        /// </summary>
        private void UpdateSeperateBar()
        {
            var lastChangetime = PlayerPrefs.GetString(LastReadChatTimeKey);
            if (string.IsNullOrEmpty(lastChangetime))
            {
                return;
            }

            var lastTime = DateTimeHelper.GetDateTime(lastChangetime);
            for (var i = 0; i < Datas.Count; ++i)
            {
                var infoTime = Datas[i].MsgTime;
                if (infoTime > lastTime)
                {
                    var sepIdx = Datas[i].transform.GetSiblingIndex();
                    // Clamp keeps the index at 0 when the first unread unit is already the first
                    // child.
                    SeparateObj.transform.SetSiblingIndex(Mathf.Clamp(sepIdx - 1, 0, sepIdx));
                    UIHelper.SetActive(SeparateObj, true);
                    break;
                }
            }
        }


        /// <summary>
        /// Datas is created only once; later calls keep existing units and only hide the separator.
        /// </summary>
        public void ClearList()
        {
            if (Datas == null)
            {
                var refTransform = Container.transform;
                // On first use, placeholder children in the container are hidden before real units
                // are added.
                for (var i = 0; i < refTransform.childCount; ++i)
                {
                    UIHelper.SetActive(refTransform.GetChild(i), false);
                }

                Datas = new List<ChatUnitBase>();
            }

            UIHelper.SetActive(SeparateObj, false);
            if (PlayerTempChat == null)
            {
                PlayerTempChat = new List<GuildNews>();
            }
        }

        //=================================================================
        // 輸入文字訊息

        public void OnInputFieldChanged(string inString)
        {
            UIHelper.SetText(DisplayInputText, UIHelper.GetText(InputUI));
        }

        public void OnButtonSendClicked()
        {
            var inputMsg = UIHelper.GetText(InputUI);
            if (string.IsNullOrEmpty(inputMsg))
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);

            // Example: with MessageMaxLength 128 and MessageNewLineLimit 7, a 129-length message
            // or one with 7 newlines is refused.
            var msgLength = inputMsg.StringLength();
            var newLineCount = inputMsg.ContainsCount("\n");
            if (msgLength > MessageMaxLength || newLineCount > (MessageNewLineLimit - 1))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                    string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_ChatMsgLimit"), MessageMaxLength, MessageNewLineLimit), null);
                return;
            }

            // The send button stays disabled until the server replies, which blocks double sends.
            UIHelper.SetInteractable(SendMsgButton, false);

            ManagerConnect.Guild.SendMyChatMsg(inputMsg, (ret, response) =>
            {
                UIHelper.SetInteractable(SendMsgButton, true);
                if (!ret)
                {
                    return;
                }

                // The message text is read again from the input field here, so it is whatever the
                // field holds when the reply arrives.
                var myNews = new GuildNews
                {
                    time = response.time,
                    sid = response.sid,
                    kind = 2,
                    parm_0 = ManagerSave.Player.PlayerID,
                    parm_2 = UIHelper.GetText(InputUI)
                };

                UpdatePlayerMsg(myNews);

                UIHelper.SetText(InputUI, string.Empty);

                GuildHelper.GALog("SendMessage");
            });
        }

        /// <summary>
        /// Adds the sent message at once and records it in PlayerTempChat so the later poll does
        /// not add it again.
        /// </summary>
        private void UpdatePlayerMsg(GuildNews inNews)
        {
            var refTransform = Container.transform;


            ChatUnitBase addUnit = null;
            addUnit = Instantiate(ChatPlayer);


            addUnit.transform.SetParent(refTransform, false);
            addUnit.transform.SetAsLastSibling();

            addUnit.SetData(inNews);
            Datas.Add(addUnit);

            PlayerTempChat.Add(inNews);

            // The own message counts as read, so it never triggers the separator bar.
            PlayerPrefs.SetString(LastReadChatTimeKey, inNews.time);
        }

        /// <summary>
        /// 判斷是否有聊天室消息(紅點顯示用)
        /// </summary>
        public void CheckChatRenew(Action<bool> inCallback)
        {
            ManagerConnect.Guild.RequestChat(mLastSID, mLastChatTime, (ret, response) =>
            {
                if (!ret)
                {
                    return;
                }
                var lastChangetime = PlayerPrefs.GetString(LastReadChatTimeKey);
                if (string.IsNullOrEmpty(lastChangetime))
                {
                    if (inCallback != null)
                    {
                        inCallback(true);
                    }
                    return;
                }

                var lastTime = DateTimeHelper.GetDateTime(lastChangetime);
                for (var i = 0; i < response.ItsNews.Count; ++i)
                {
                    var infoTime = response.ItsNews[i].NewsTime;
                    if (infoTime > lastTime)
                    {
                        if (inCallback != null)
                        {
                            inCallback(true);
                        }
                        return;
                    }
                }

                if (inCallback != null)
                {
                    inCallback(false);
                }

            }, false);

        }
        
    }
}
