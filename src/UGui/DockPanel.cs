/*
 * Runs the main-game dock: the button bars around the two base rooms and their notification
 * badges. ShowDock and HideDock play animator states named after EDockPanelState to swap between
 * the Left-room layout (bottom and right bars) and the Right-room layout (left bar). DockRoom
 * records which layout is active, and the interactive counters branch on it. Update polls the
 * server every SyncTimeGap seconds and refreshes badges every frame. The button handlers mostly
 * play a sound and open a panel through CanvasControl.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class DockPanel : BaseUiPanel
    {
        #region Enum

        /// <summary>
        /// Member names are passed to Animator.Play via ToString, so they must match the animator
        /// state names exactly.
        /// </summary>
        public enum EDockPanelState
        {
            GoToOn,
            GoToOff,
            On,
            Off
        }

        /// <summary>
        /// Values index NotifyImages and NotifyTextCounts: Achievement is slot 0 and Mail slot 1.
        /// Slots 2 (daily achievements) and 3 (friend invites) are addressed by literal indices
        /// below.
        /// </summary>
        public enum E_DockNotify
        {
            Achievement,
            Mail
        }

        #endregion

        #region Member

        public const string Name = "UGuiPrefabs/DockPanel";

        [Header("Animator")] public Animator AnimatorRight;

        public Animator AnimatorBottom;
        public Animator AnimatorLeft;

        [Header("Control")] public TimerRewardUI TimerRewardUi;

        [Header("Button")] public Button ButtonBg;

        public Button ButtonOption;

        public Button ButtonFBShare;

        [Header("Other")] public EnumIcon OptionEnum;

        public Image ImageBaseOption;

        public Image ImageAwardCount;
        public Image ImageFeedCount;
        public Image ImageWalkCount;
        public Text TextAwardCount;
        public Text TextFeedCount;
        public Text TextWalkCount;

        public CountNumberUI CountAwardUi;
        public CountNumberUI CountFeedUi;
        public CountNumberUI CountWalkUi;

        public FocusEffectUI FocusEffectAward;
        public FocusEffectUI FocusEffectFeed;
        public FocusEffectUI FocusEffectWalk;

        public TimerUI FeedTimerUi;
        public TimerUI WalkTimerUi;
        public TimerUI AwardTimerUi;


        public List<Image> NotifyImages;
        public List<Text> NotifyTextCounts;

        public Image RightNotifyImage;
        public Text RightNotifyText;

        public Image DespatchNotifyImage;
        public Text DespatchNotifyText;

        /// <summary>
        /// The last right-side badge total shown, compared each frame so the badge is only
        /// rewritten when the total changes.
        /// </summary>
        private int RightNotifyCount;

        public DOTweenAnimation MailboxDOTween;
        public DOTweenAnimation LivingRoomDOTween;

        /// <summary>
        /// Seconds between server notification checks in Update.
        /// </summary>
        public float SyncTimeGap = 30;
        public bool OptionOn
        {
            get { return _optionOn; }
            // Setting this also switches OptionEnum to sprite 1 (on) or 0 (off) and shows ButtonBg
            // only while the menu is on.
            set
            {
                _optionOn = value;
                UIHelper.SetEnum(OptionEnum, _optionOn ? 1 : 0);
                UIHelper.SetActive(ButtonBg, _optionOn);
            }
        }

        private bool _optionOn;
        /// <summary>
        /// Starts just below the default SyncTimeGap of 30, so the first server check happens after
        /// about one second of frames instead of thirty.
        /// </summary>
        private float ftimestamp = 29f;
        public bool IsShow { get; protected set; }

        public MainGameBasePanel.EBaseRoom DockRoom
        {
            get { return _dockRoom; }
            set { _dockRoom = value; }
        }

        private MainGameBasePanel.EBaseRoom _dockRoom;

        public GameObject RenewGuildTipObj;
        public Button ButtonSpecialExchange;

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Overridden with an empty body, so nothing in this panel reacts to the back button.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }

        private void Start()
        {
            RefreshGuildTips();
            RefreshSpecialExchange();
        }

        /// <summary>
        /// Snaps the right bar (only if its object is active) and the left bar to Off, then
        /// animates into the Left layout. It then clears the badges. Achievement flags are
        /// refreshed asynchronously, with the daily badge updated when they return. Invites are
        /// fetched only when none are stored. Finally, announcements that are in time and open are
        /// counted into the player's AnnounceCount.
        /// </summary>
        public override void AfterOpen()
        {
            if (AnimatorRight.gameObject.activeSelf) AnimatorRight.Play(EDockPanelState.Off.ToString());
            AnimatorLeft.Play(EDockPanelState.Off.ToString());
            UIHelper.SetActive(ButtonFBShare, false);
            ShowDock(MainGameBasePanel.EBaseRoom.Left);

            HideAllNotifyTipImage();

            ManagerSave.Flags.RefreshAchiFlags(() => { RefreshDailyAchiTips(); });

            if (ManagerSave.Player.InviteFriendsAmount == 0) GetInviteFriend();

            DespatchPanel.GetDespatchData(null);

            var announces = AnnounceTableData.GetAnnounceDataInTime();

            int announceCount = 0;
            foreach (AnnounceTableData domain in announces)
            {
                bool check = GeneralAnnounceInfo.CheckAnnounceOpen(domain.Id);
                if (check) announceCount++;
            }

            ManagerSave.Player.AnnounceCount = announceCount;
        }

        public override void OnTop(bool inIsFirstTime)
        {
            base.OnTop(inIsFirstTime);

            SystemSwitchHelper.RefreshInspectCount();
        }

        /// <summary>
        /// Does nothing if already hidden. Which bars animate out depends on DockRoom, matching the
        /// bars ShowDock brought in.
        /// </summary>
        public void HideDock()
        {
            if (IsShow == false) return;
            if (DockRoom == MainGameBasePanel.EBaseRoom.Left)
            {
                AnimatorRight.Play(EDockPanelState.GoToOff.ToString());
                AnimatorBottom.Play(EDockPanelState.GoToOff.ToString());
            }
            else
            {
                AnimatorLeft.Play(EDockPanelState.GoToOff.ToString());
            }

            IsShow = false;
        }

        /// <summary>
        /// Left shows the bottom and right bars and snaps the left bar off. Right does the reverse
        /// and shows the Facebook share button only when that system is unlocked and the player is
        /// logged in. Any other room value only sets IsShow.
        /// </summary>
        public void ShowDock(MainGameBasePanel.EBaseRoom inDockRoom = MainGameBasePanel.EBaseRoom.Left)
        {
            if (inDockRoom == MainGameBasePanel.EBaseRoom.Left)
            {
                AnimatorBottom.Play(EDockPanelState.GoToOn.ToString());
                AnimatorRight.Play(EDockPanelState.GoToOn.ToString());
                AnimatorLeft.Play(EDockPanelState.Off.ToString());
                OptionOn = false;
                DockRoom = MainGameBasePanel.EBaseRoom.Left;
                HideAllNotifyTipImage();
                RefreshAchievementTips();
                UIHelper.SetActive(ButtonFBShare, false);
            }
            else if (inDockRoom == MainGameBasePanel.EBaseRoom.Right)
            {
                AnimatorBottom.Play(EDockPanelState.Off.ToString());
                AnimatorRight.Play(EDockPanelState.Off.ToString());
                AnimatorLeft.Play(EDockPanelState.GoToOn.ToString());
                OptionOn = false;
                // DockRoom must be Right before RefreshInteractive runs, because
                // RefreshInteractiveCount only shows the timers when DockRoom is Right.
                DockRoom = MainGameBasePanel.EBaseRoom.Right;
                RefreshInteractive(false);
                UIHelper.SetActive(ButtonFBShare,
                    !SystemSwitchHelper.IsLock(eSystemSwitchType.FacebookShare) &&
                    FaceBookHelpe.Instance.IsFaceBookLogin());
            }

            IsShow = true;
        }

        /// <summary>
        /// After the counters, a walk countdown starts if walking is unavailable. On expiry it
        /// re-runs RefreshInteractiveCount with the same flag.
        /// </summary>
        public void RefreshInteractive(bool inUpdateCount = true)
        {
            unitInteractiveData interactiveData = ManagerSave.Player.InteractiveData;

            RefreshInteractiveCount(inUpdateCount);

            if (!interactiveData.Walkable)
            {
                // Counts down to the walk cooldown when walks remain and a cooldown is running,
                // e.g. WalkCount 2 with LeftWalkCd 30. Otherwise, e.g. WalkCount 0, it counts down
                // to the daily ResetTime.
                WalkTimerUi.SetCountdownDateTime(interactiveData.WalkCount > 0 && interactiveData.LeftWalkCd > 0
                    ? interactiveData.WalkCdTime
                    : interactiveData.ResetTime, () => { RefreshInteractiveCount(inUpdateCount); });
            }
        }

        /// <summary>
        /// Outside the Right room, the walk and feed timers are hidden and the numbers are set
        /// directly. In the Right room, each timer shows while its action is unavailable. The award
        /// timer also needs AwardCount above zero. inUpdateCount picks UpdateNumber over SetNumber.
        /// </summary>
        public void RefreshInteractiveCount(bool inUpdateCount = true)
        {
            unitInteractiveData interactiveData = ManagerSave.Player.InteractiveData;

            if (DockRoom != MainGameBasePanel.EBaseRoom.Right)
            {
                UIHelper.SetActive(WalkTimerUi, false);
                UIHelper.SetActive(FeedTimerUi, false);

                CountAwardUi.SetNumber(interactiveData.AwardCount);
                CountFeedUi.SetNumber(interactiveData.FeedCount);
                CountWalkUi.SetNumber(interactiveData.WalkCount);
                return;
            }

            UIHelper.SetActive(WalkTimerUi, !interactiveData.Walkable);
            UIHelper.SetActive(FeedTimerUi, !interactiveData.Feedable);
            UIHelper.SetActive(AwardTimerUi, !interactiveData.Awardable && interactiveData.AwardCount > 0);

            if (!interactiveData.Feedable) FeedTimerUi.SetCountdownDateTime(interactiveData.ResetTime, RefreshFeedCount);

            if (!interactiveData.Walkable)
            {
                WalkTimerUi.SetCountdownDateTime(interactiveData.WalkCount > 0 && interactiveData.LeftWalkCd > 0
                    ? interactiveData.WalkCdTime
                    : interactiveData.ResetTime, RefreshWalkCount);
            }

            if (inUpdateCount)
            {
                CountAwardUi.UpdateNumber(interactiveData.AwardCount);
                CountFeedUi.UpdateNumber(interactiveData.FeedCount);
                CountWalkUi.UpdateNumber(interactiveData.WalkCount);
            }
            else
            {
                CountAwardUi.SetNumber(interactiveData.AwardCount);
                CountFeedUi.SetNumber(interactiveData.FeedCount);
                CountWalkUi.SetNumber(interactiveData.WalkCount);
            }
        }

        /// <summary>
        /// Countdown callback that writes the feed count straight into TextFeedCount and hides the
        /// feed timer once feeding is available again.
        /// </summary>
        private void RefreshFeedCount()
        {
            unitInteractiveData interactiveData = ManagerSave.Player.InteractiveData;

            TextFeedCount.text = interactiveData.FeedCount.ToString();
            FeedTimerUi.gameObject.SetActive(!interactiveData.Feedable);
        }

        /// <summary>
        /// Walk counterpart of RefreshFeedCount, used as the countdown callback in the Right room.
        /// </summary>
        private void RefreshWalkCount()
        {
            unitInteractiveData interactiveData = ManagerSave.Player.InteractiveData;

            TextWalkCount.text = interactiveData.WalkCount.ToString();
            WalkTimerUi.gameObject.SetActive(!interactiveData.Walkable);
        }

        #endregion

        #region Button

        public void OnButtonOptionClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The animation is chosen from the state before the toggle, so an open menu plays
            // GoToOff and a closed one GoToOn.
            AnimatorRight.Play(OptionOn ? EDockPanelState.GoToOff.ToString() : EDockPanelState.GoToOn.ToString());
            OptionOn = !OptionOn;
        }

        public void OnButtonMailboxClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CanvasControl.Instance.ShowPanel<MailBoxPanel>("UGuiPrefabs/MailboxPanel");
        }

        public void OnButtonAchievemntClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // When sync is allowed, the flag is cleared first and the panel opens only after the
            // achievement flags return from the server. While the flag is false, clicks open the
            // panel at once with the current flags.
            if (MainGameBasePanel.Instance.bCanSyncServer)
            {
                MainGameBasePanel.Instance.bCanSyncServer = false;
                ManagerSave.Flags.RefreshAchiFlags(() =>
                {
                    var panel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
                    if (panel)
                    {
                        panel.Refresh();
                    }
                });
            }
            else
            {
                AchievementInfoPanel panel = CanvasControl.Instance.ShowPanel<AchievementInfoPanel>("UGuiPrefabs/AchievementInfoPanel");
                if (panel != null)
                {
                    panel.Refresh();
                }
            }
        }

        public void OnButtonDailyAchievemntClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Shares bCanSyncServer with the achievement button, so a refresh from either one
            // clears the flag for both.
            if (MainGameBasePanel.Instance.bCanSyncServer)
            {
                MainGameBasePanel.Instance.bCanSyncServer = false;
                ManagerSave.Flags.RefreshAchiFlags(() =>
                {
                    var panel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
                    if (panel)
                    {
                        panel.Refresh();
                    }
                });
            }
            else
            {
                DailyInfoPanel panel = CanvasControl.Instance.ShowPanel<DailyInfoPanel>("UGuiPrefabs/DailyInfoPanel");
                if (panel != null)
                {
                    panel.Refresh();
                }
            }
        }

        public void OnButtonBackpackClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            SystemSwitchHelper.ShowBackpackPanel(BackpackPanel.eBackpackPage.Equip);
        }

        public void OnButtonPvpClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CanvasControl.Instance.ShowPanel<PvpPreparePanel>("UGuiPrefabs/PvpPreparePanel");
        }

        public void OnButtonGuildClcked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            GuildHelper.OnGuildButtonClcked();
        }

        /// <summary>
        /// Only shows the placeholder working message.
        /// </summary>
        public void OnButtonSnExchangeClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            MessageBoxHelper.ShowWorking();
        }

        /// <summary>
        /// Only shows the placeholder working message.
        /// </summary>
        public void OnButtonAccountBindClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            MessageBoxHelper.ShowWorking();
        }

        public void OnButtonLoginRewardClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            DailyLoginRewardPanel panel =
                CanvasControl.Instance.ShowPanel<DailyLoginRewardPanel>("UGuiPrefabs/DailyLoginRewardPanel");
            panel.Refresh();
        }

        public void OnButtonFriendsClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            FriendInfoPanel friendInfo = CanvasControl.Instance.ShowPanel<FriendInfoPanel>("UGuiPrefabs/FriendInfoPanel");
            friendInfo.SetDefaultPage((int)FriendInfoPanel.eFriendInfoPage.SearchFriend);
        }

        public void OnButtonAnnouncementClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            AnnouncePanel panel = CanvasControl.Instance.ShowPanel<AnnouncePanel>("UGuiPrefabs/AnnouncePanel");
            panel.Refresh();
        }

        public void OnButtonOptionSettingClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CanvasControl.Instance.ShowPanel<SystemPanel>("UGuiPrefabs/SystemPanel");
        }

        public void OnButtonClueClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            GameQuestHintPanel panel = CanvasControl.Instance.ShowPanel<GameQuestHintPanel>("UGuiPrefabs/GameQuestHintPanel");
            panel.SetDefaultPage(GameQuestHintPanel.eGameQuestHintPage.GameQuestInfo);
        }

        /// <summary>
        /// Forwards to MainGameBasePanel, which performs the room switch. Nothing happens if no
        /// instance exists.
        /// </summary>
        public void OnButtonToRightRoomClicked()
        {
            if (MainGameBasePanel.Instance != null)
            {
                MainGameBasePanel.Instance.OnButtonToRightRoomClicked();
            }
        }

        public void OnButtonToLeftRoomClicked()
        {
            if (MainGameBasePanel.Instance != null)
            {
                MainGameBasePanel.Instance.OnButtonToLeftRoomClicked();
            }
        }

        public void OnButtonPetRoomClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            DecorationPanel d = CanvasControl.Instance.ShowPanel<DecorationPanel>("UGuiPrefabs/DecorationPanel");
            d.Refresh();
        }

        public void OnButtonGoFriendRoomClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            CanvasControl.Instance.ShowPanel<FriendInteractivePanel>("UGuiPrefabs/FriendInteractivePanel");
        }

        /// <summary>
        /// When logged in, sharing also requires the main tutorial to be finished. When not logged
        /// in, a confirm box appears, and confirming it only shows the working message.
        /// </summary>
        public void OnButtonFBShareClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (FaceBookHelpe.Instance.IsFaceBookLogin())
            {
                if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Main))
                    FaceBookHelpe.Instance.FaceBookShare(FaceBookHelpe.ShareType.PetRoom, this);
            }
            else
            {
                MessageBox.ShowConfirmMessage(
                    LocalizeManager.Instance.GetMessage("FaceBook_ShareTitle"),
                    LocalizeManager.Instance.GetMessage("FaceBook_NoBind"),
                    (bool result) =>
                    {
                        if (result)
                        {
                            MessageBoxHelper.ShowWorking();
                        }
                    });
            }
        }

        /// <summary>
        /// Opens the loading panel with the leave-scene parameter, switches the base to the Right
        /// room and then moves the dock to the Right layout.
        /// </summary>
        public void OnButtonBackRoomClicked()
        {
            Debug.Log("Back room");
            LoadingPanel loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
            loadingPanel.Refresh(LoadingParam.LeaveSceneParam);
            MainGameBasePanel.Instance.ShowInteractiveRoom(MainGameBasePanel.EBaseRoom.Right);
            ShowDock(MainGameBasePanel.EBaseRoom.Right);
        }

        public void OnButtonDespatchClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            DespatchPanel despatch = CanvasControl.Instance.ShowPanel<DespatchPanel>("UGuiPrefabs/DespatchPanel");
            despatch.Show();
        }

        #endregion

        #region Function

        /// <summary>
        /// Walks NotifyImages and uses the same index into NotifyTextCounts, so the text list must
        /// be at least as long as the image list.
        /// </summary>
        private void HideAllNotifyTipImage()
        {
            for (int i = 0; i < NotifyImages.Count; i++)
            {
                NotifyImages[i].gameObject.SetActive(false);
                NotifyTextCounts[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// ftimestamp is reset to zero rather than reduced by the gap, so any overshoot past
        /// SyncTimeGap is dropped. The two badge refreshes below run every frame whether or not a
        /// sync happened.
        /// </summary>
        private void Update()
        {
            if (ftimestamp >= SyncTimeGap)
            {
                ManagerMain.GameMain.CheckNotifyTips(RefreshNotifyTipsImage);
                ftimestamp = 0;
                RefreshAchievementTips();
            }
            else
            {
                ftimestamp += Time.deltaTime;
            }

            RefreshNotifyTipsImage();
            RefreshRightNotifyImage();
        }

        public void RefreshAchievementTips()
        {
            RefreshDailyAchiTips();
            RefreshGeneralAchiTips();
        }

        /// <summary>
        /// Counts daily achievements with no saved flag or a status other than Closed. It subtracts
        /// one for each achievement whose prerequisite flag is missing or below Completed. Example:
        /// 3 unsaved dailies, one with an unmet prerequisite, gives 2. The result goes to slot 2.
        /// </summary>
        public void RefreshDailyAchiTips()
        {
            int count = 0;
            List<baseAchievement> dailyAchiData = ManagerData.GameData.GetDailyAchievement();

            foreach (baseAchievement achiDomain in dailyAchiData)
            {
                var achi = ManagerSave.Flags.GetAchievement(achiDomain.ID);

                if (achi == null || achi.Status != (int) baseAchievement.eStatus.Closed)
                    count++;

                if (achiDomain.RequestPreAchievementID > 0)
                {
                    unitAchievement flag = ManagerSave.Flags.GetAchievement(achiDomain.RequestPreAchievementID);
                    if (flag == null || flag.Status < (int) baseAchievement.eStatus.Completed) count--;
                }
            }

            // Caps the badge text at two digits, e.g. 120 is shown as 99.
            if (count > 99) count = 99;

            UIHelper.SetActive(NotifyImages[2], (count > 0));
            UIHelper.SetActive(NotifyTextCounts[2], (count > 0));
            UIHelper.SetText(NotifyTextCounts[2], count.ToString());
        }

        /// <summary>
        /// Counts saved achievement flags with a non-zero DataID that are at Completed status,
        /// shown in the Achievement slot.
        /// </summary>
        public void RefreshGeneralAchiTips()
        {
            int count = 0;

            List<unitAchievement> flags = ManagerSave.Flags.AllAchievement();
            foreach (unitAchievement achievementFlag in flags)
            {
                if (achievementFlag.DataID == 0) continue;
                if (achievementFlag.Status == (int) baseAchievement.eStatus.Completed)
                    count++;
            }

            if (count > 99) count = 99;

            UIHelper.SetActive(NotifyImages[(int) E_DockNotify.Achievement], (count > 0));
            UIHelper.SetActive(NotifyTextCounts[(int) E_DockNotify.Achievement], (count > 0));
            UIHelper.SetText(NotifyTextCounts[(int) E_DockNotify.Achievement], count.ToString());
        }

        /// <summary>
        /// Runs every frame from Update and once per server check. The invite (slot 3) and mail
        /// badges are set inside the loop, so with an empty tip list they keep their previous
        /// state.
        /// </summary>
        private void RefreshNotifyTipsImage()
        {
            int tipCount = ManagerSave.Player.NotifyTips.Count;
            for (int i = 0; i < tipCount; i++)
            {
                if (ManagerSave.Player.NotifyTips[i].FunctionName.Equals("achievement"))
                {
                }
                else if (ManagerSave.Player.NotifyTips[i].FunctionName.Equals("friend_ask") &&
                         ManagerSave.Player.NotifyTips[i].Count > 0)
                {
                    // Zeroing the tip count means one server tip triggers one invite fetch, not
                    // one per frame.
                    ManagerSave.Player.NotifyTips[i].Count = 0;
                    GetInviteFriend();
                }

                if (ManagerSave.Player.InviteFriendsAmount > 0)
                {
                    UIHelper.SetActive(NotifyImages[3], true);
                    UIHelper.SetActive(NotifyTextCounts[3], true);
                    UIHelper.SetText(NotifyTextCounts[3], ManagerSave.Player.InviteFriendsAmount.ToString());
                }
                else
                {
                    UIHelper.SetActive(NotifyImages[3], false);
                }

                int mailCount = ManagerSave.Player.Mails.Count;
                if (mailCount > 0)
                {
                    // Mail counts above 99 are shown as 99.
                    if (mailCount > 99) mailCount = 99;
                    UIHelper.SetActive(NotifyImages[(int) E_DockNotify.Mail], true);
                    UIHelper.SetActive(NotifyTextCounts[(int) E_DockNotify.Mail], true);
                    UIHelper.SetText(NotifyTextCounts[(int) E_DockNotify.Mail], mailCount.ToString());
                }
                else
                {
                    UIHelper.SetActive(NotifyImages[(int) E_DockNotify.Mail], false);
                }
            }
        }

        /// <summary>
        /// The total is toy-finish count plus new album entries. The badge is only touched when the
        /// total changes. Since the field starts at 0, a total that stays 0 never changes the
        /// badge.
        /// </summary>
        private void RefreshRightNotifyImage()
        {
            int lastCount = RightNotifyCount;
            RightNotifyCount = 0;

            RightNotifyCount = ManagerSave.Player.Buffs.ToyFinishCount;
            RightNotifyCount += MainGameBasePanel.Instance.AlbumNewCount;

            if (RightNotifyCount != lastCount)
            {
                UIHelper.SetActive(RightNotifyImage, (RightNotifyCount > 0));
                UIHelper.SetText(RightNotifyText, RightNotifyCount.ToString());
            }
        }

        /// <summary>
        /// Fetches the notice-friend page from the server. If a FriendInfoPanel is open, it updates
        /// that page's hint to match the invite count and reloads its invite list when that page is
        /// enabled.
        /// </summary>
        private void GetInviteFriend()
        {
            ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.NoticeFriend, () =>
            {
                FriendInfoPanel friendInfoPanel = CanvasControl.Instance.FindPanel<FriendInfoPanel>();
                if (friendInfoPanel != null)
                {
                    friendInfoPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.NoticeFriend,
                        ManagerSave.Player.InviteFriendsAmount > 0);
                    if (friendInfoPanel.NoticeFriendPage.enabled)
                    {
                        friendInfoPanel.NoticeFriendPage.RefreshInviteList();
                    }
                }
            });
        }

        /// <summary>
        /// The tip is hidden first. The guild request is only made once the guild event lock has
        /// been completed, and RenewGuildTips then decides visibility.
        /// </summary>
        private void RefreshGuildTips()
        {
            UIHelper.SetActive(RenewGuildTipObj, false);
            int eventId = EventLockerTableData.GetEventId("EventLockGuild");
            if (!EventHelper.CheckEventHasDone(eventId))
            {
                return;
            }
            GuildHelper.RequestMyGuild(() => { RenewGuildTips(); });
        }

        /// <summary>
        /// Shows the tip only when the player has a guild and either register_tips or CanGetReward
        /// is set.
        /// </summary>
        public void RenewGuildTips()
        {
            UIHelper.SetActive(RenewGuildTipObj, false);
            if (!ManagerSave.Player.GuildInfo.HaveGuild)
            {
                return;
            }
            if (ManagerSave.Player.GuildInfo.register_tips)
            {
                UIHelper.SetActive(RenewGuildTipObj, true);
                return;
            }
            if (ManagerSave.Player.GuildInfo.CanGetReward)
            {
                UIHelper.SetActive(RenewGuildTipObj, true);
                return;
            }
        }

        public void OnButtonActivityClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CanvasControl.Instance.ShowPanel<SpecialExchangePanel>("UGuiPrefabs/SpecialExchangePanel");
        }

        public void RefreshSpecialExchange()
        {
            // While the system is locked, the button is left in whatever state it already had.
            // Otherwise it shows when at least one exchange activity exists.
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.SpecialExchange)) return;
            List<unitActivity> activities = ActivityHelper.GetExchangeActivity();
            UIHelper.SetActive(ButtonSpecialExchange, activities.Count > 0);
        }

        #endregion
    }
}
