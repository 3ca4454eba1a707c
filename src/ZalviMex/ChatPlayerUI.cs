/*
 * Chat row for the local player's own message. It shows the message with banned words replaced,
 * and takes the name and profile picture from the player's save rather than from the chat record.
 */
namespace ZalviMex
{
    using UnityEngine;
    using UnityEngine.UI;
    using UGui;

    public class ChatPlayerUI : ChatBaseUI
    {
        public PlayerProfileIcon MyIcon;
        public Text TextName;

        public override void OnRefresh()
        {
            string filterMessage = BannedWordTableData.ReplaceBannedWord(this.ChatData.ChatMessage);
            UIHelper.SetText(MessageText, filterMessage);
            UIHelper.SetText(TextName, ManagerSave.Player.PlayerName);

            if (MyIcon != null)
            {
                MyIcon.Refresh(new PlayerProfileInfo()
                {
                    FacebookID = ManagerSave.Player.FacebookID,
                    PictureCode = ManagerSave.Player.PictureCode,
                });
            }

        }
    }
}
