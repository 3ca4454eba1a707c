/*
 * Renders one player chat line. It refreshes the timestamp, shows the message with banned words
 * replaced, and loads an icon into IconImage asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;

namespace ZalviMex
{
    public class ChatUnitPlayer : ChatUnitBase
    {
        public Image IconImage;

        public override void OnRefresh()
        {
            UpdateTime();

            var words = BannedWordTableData.ReplaceBannedWord(ChatData.ChatMessage);
            UIHelper.SetText(MessageText, words);

            // The icon key comes from the saved player's SupportId character, not from ChatData.
            var iconKey = ManagerData.GameData.GetCharacter(ManagerSave.Player.SupportId).IconID;
            ManagerBundle.GameBundle.GetSpriteAsync(iconKey, E_BundleKind.Icon_Characters, IconImage);
        }
    }
}
