/*
 * World chat channel. Refresh fetches messages newer than the last known player and system serial
 * numbers and shows a separator bar. While auto update is on, it then polls again every
 * AutoRefreshTime seconds through Invoke, without a separator and without forcing a scroll.
 * Sending posts the input and disables the send button until the reply arrives. On success it
 * appends the player's own message locally, scrolls to the bottom and clears the input.
 */
namespace ZalviMex
{
    using UnityEngine;
    using UGui;
    using NetworkData;

    public class ChatWorldChannel : ChatChannelBase
    {
        #region overwrite functions

        protected override string LastReadChatTimeKey
        {
            get { return "ChatWorldLastReadTime"; }
        }

        public override void Refresh()
        {
            base.Refresh();
            SendWorldChatRequestToServer(true, true);
        }

        public override void SendMessageToServer()
        {
            string msg = UIHelper.GetText(InputUI);
            if (CheckStringVaild(msg) == false)
            {
                return;
            }

            UIHelper.SetInteractable(SendMsgButton, false);

            ManagerConnect.ConnectChat.RequestMyWorldChatMsg(msg, (ret, response) =>
            {
                UIHelper.SetInteractable(SendMsgButton, true);

                if (ret == false)
                {
                    return;
                }

                // Built from the server's time and serial number with kind 2. The text is read
                // from the input again, which still holds it because clearing happens afterwards.
                ChatNetworkData newMsg = new ChatNetworkData()
                {
                    time = response.time,
                    sno = response.sno,
                    kind = 2,
                    player_id = ManagerSave.Player.PlayerID,
                    msg = UIHelper.GetText(InputUI),
                };

                UpdatePlayerMsg(newMsg);
                ScrollToButton();

                UIHelper.SetText(InputUI, string.Empty);

                GALog("SendMsgToWorld", string.Empty);
            });
        }

        #endregion

        #region main functions


        int mLastSysSID;

        void SendWorldChatRequestToServer(bool bConnecting, bool bShowSepBar)
        {
            // 如果頁面用 SetActive(false) 把 UI 關掉，不需執行 invoke
            if (isActiveAndEnabled == false)
            {
                return;
            }
            
            // mLastSID and mLastSysSID mark where the previous fetch ended. They only advance when
            // messages come back.
            ManagerConnect.ConnectChat.RequestWorldChat(mLastSID, mLastSysSID,
                (ret, response) =>
            {
                if (ret == false)
                {
                    // A failed request returns before scheduling the next poll, so auto refresh
                    // stops there.
                    return;
                }

                if (response.ChatList.Count > 0)
                {
                    UpdateList(response.ChatList, bShowSepBar);
                    mLastSID = response.LastWorldSerailNumber;

                    mLastSysSID = response.LastNewsSerialNumber;

                    if (bShowSepBar)
                    {
                        ScrollToButton();
                    }
                    else
                    {
                        // Background polls jump to the bottom only if the view was already there,
                        // so reading older messages is not interrupted.
                        if (IsScrollOnButton)
                        {
                            ScrollToButton();
                        }
                    }
                }

                if (EnableAutoUpdate)
                {
                    // Invoke looks up the method by name, so this string must match
                    // SendWorldChatRequestToServerHide.
                    this.Invoke("SendWorldChatRequestToServerHide", AutoRefreshTime);
                }

            }, bConnecting);
        }
        void SendWorldChatRequestToServerHide()
        {
            SendWorldChatRequestToServer(false, false);
        }

        #endregion
    }
}
