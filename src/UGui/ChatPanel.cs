/*
 * Chat window that shows one of three channel views (world, friend, guild) at a time and hands
 * sending to whichever view is current. BeforeOpen reapplies MyChannel through SwitchChannel,
 * which toggles the three channel objects, sets the icon, points NowChannel at the matching view
 * and refreshes it. The switch button cycles World, Friend, Guild, then back to World, and skips
 * Guild when the player has no guild. While the panel exists it listens to CanvasControl
 * show-panel notifications and closes itself when a panel outside its allowed list is shown.
 */
namespace UGui
{
    using UnityEngine.UI;
    using ZalviMex;

    public class ChatPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ChatPanel";

        public eChatChannel MyChannel;

        public EnumIcon ChannelIcon;

        public Button ButtonSend;
        public Button ButtonBack;

        public InputField MyInput;

        /// <summary>
        /// Panels that may appear while chat stays open. ChatPanel is in the list, so showing chat
        /// again does not close it.
        /// </summary>
        System.Collections.Generic.List<string> SupportPanelName = new System.Collections.Generic.List<string>() {"MessageBox", "ChatPanel", "ConnectPanel", "SelectFriendPanel", "NewsTickerPanel"};

        #region Channels
        public ZalviMex.IChatChannel NowChannel;
        public ZalviMex.ChatWorldChannel WorldChannel;
        public ZalviMex.ChatFriendChannel FriendChannel;
        public ZalviMex.ChatGuildChannel GuildChannel;
        #endregion

        /// <summary>
        /// Removes the handler added in Start, so CanvasControl no longer calls back into a
        /// destroyed panel. The removal is skipped when the instance is already null.
        /// </summary>
        void OnDestroy()
        {
            if (CanvasControl.Instance != null)
            {
                CanvasControl.Instance.UnRegisterOnShowPanelNotify(ReceiveOnShowPanelEvent);
            }
        }

        void Start()
        {
            if (CanvasControl.Instance != null)
            {
                CanvasControl.Instance.RegisterOnShowPanelNotify(ReceiveOnShowPanelEvent);
            }
        }

        public override void BeforeOpen()
        {
            SwitchChannel(MyChannel);
        }

        public override void OnBackButtonClicked()
        {
        }

        protected override void ParticleRendererResort()
        {
        }

        public void OnButtonBackClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            this.ClosePanel();
        }

        public void OnButtonSendClicked()
        {
            string msg = UIHelper.GetText(MyInput);
            // The text is only checked for emptiness here. The channel's SendMessageToServer reads
            // the input again itself, so an empty field gives no sound and no send.
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Enter);
            if (NowChannel != null)
            {
                NowChannel.SendMessageToServer();
            }
        }

        public void OnButtonSwitchClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            switch (MyChannel)
            {
                case eChatChannel.World:
                    SwitchChannel(eChatChannel.Friend);
                    break;
                case eChatChannel.Friend:
                    // Guild is reachable only for guild members. Other players go from Friend
                    // straight back to World.
                    if (ManagerSave.Player.GuildInfo.HaveGuild)
                    {
                        SwitchChannel(eChatChannel.Guild);
                    }
                    else
                    {
                        SwitchChannel(eChatChannel.World);
                    }
                    break;
                case eChatChannel.Guild:
                    SwitchChannel(eChatChannel.World);
                    break;
                // Any unexpected channel value resets to World.
                default:
                    SwitchChannel(eChatChannel.World);
                    break;
            }
        }

        private void SwitchChannel(eChatChannel inChannel)
        {
            MyChannel = inChannel;

            UIHelper.SetActive(WorldChannel, MyChannel == eChatChannel.World);
            UIHelper.SetActive(FriendChannel, MyChannel == eChatChannel.Friend);
            UIHelper.SetActive(GuildChannel, MyChannel == eChatChannel.Guild);

            UIHelper.SetEnum(ChannelIcon, (int)MyChannel);

            // The default branch also catches unknown values. In that case all three views are
            // hidden, yet NowChannel still points at WorldChannel.
            switch (MyChannel)
            {
                case eChatChannel.Friend:
                    NowChannel = FriendChannel;
                    break;
                case eChatChannel.Guild:
                    NowChannel = GuildChannel;
                    break;
                default:
                    NowChannel = WorldChannel;
                    break;
            }

            // NowChannel is null when the matching channel field is unassigned. The refresh is
            // skipped in that case.
            if (NowChannel != null)
            {
                NowChannel.Refresh();
            }
        }

        /// <summary>
        /// For example, showing "MessageBox" leaves chat open, while any name not in
        /// SupportPanelName closes it.
        /// </summary>
        public void ReceiveOnShowPanelEvent(string inPanelName)
        {
            if (SupportPanelName.Contains(inPanelName))
            {
                return;
            }
            this.ClosePanel();
        }
    }
}
