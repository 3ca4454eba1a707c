using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// Base of a line in a chat channel (ChatChannelBase gives each line its ChatNetworkData):
    /// the message text, filled by the subclass from ChatData.
    /// </summary>
    public class ChatBaseUI : BaseChildComponent
    {
        public Text MessageText;

        /// <summary>The line's data; Data must be a ChatNetworkData, or the cast throws.</summary>
        protected ChatNetworkData ChatData
        {
            get { return (ChatNetworkData)this.Data; }
        }

        /// <summary>Shows the message with banned words replaced.</summary>
        public override void OnRefresh()
        {
            UIHelper.SetText(MessageText, BannedWordTableData.ReplaceBannedWord(ChatData.ChatMessage));
        }
    }
}
