using System;
using System.IO;
using System.Linq;
using Obrivel;
using UGui;
using UnityEngine;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>The jobs of sign-in, home screen, system menu, profile, analytics and notifications, tutorial.</summary>
    public class SystemTests : Session
    {
        /// <summary>The active component of T that inWhich picks (a list's item).</summary>
        static T Item<T>(Func<T, bool> inWhich) where T : Component
        {
            // FindObjectsOfType returns only components on active objects, and First throws when
            // nothing matches, so a missing item fails the test here.
            return UnityEngine.Object.FindObjectsOfType<T>().First(inWhich);
        }

        static void OpenSystemPanel()
        {
            Panel<DockPanel>().OnButtonOptionSettingClicked();
            // The panel is checked at once, without waiting frames, so it must open within the
            // click.
            Assert.NotNull(Panel<SystemPanel>());
        }

        /// <summary>Types the recovery password on the profile's SetPasswordPanel; returns the account it shows.</summary>
        string SetRecoveryPassword(string inPassword)
        {
            OpenSystemPanel();
            Panel<SystemPanel>().OnButtonPersonalClicked();
            Panel<PersonalPanel>().OnButtonSetPasswordClicked();
            MessageBox box = Panel<MessageBox>();
            box.InputMessage.text = inPassword;
            box.OnButtonConfirmClicked();
            // Run polls because the password is set through the server, and the panel shows it
            // only once the reply is in.
            Assert.True(Run(() => Panel<SetPasswordPanel>() != null && Panel<SetPasswordPanel>().TextPlayerPwd.text == "Password: " + inPassword), Why());
            // Cutting off the "Account: " label leaves the bare account. A text shorter than the
            // label makes Substring throw.
            return Panel<SetPasswordPanel>().TextPlayerID.text.Substring("Account: ".Length);
        }

        [Fact]
        public void Job1_RecoveryPairSignsInOnAnotherMachineWhereTheServerListAndOptionsOpen()
        {
            NewPlayer("Momo");
            string account = SetRecoveryPassword("abc123");

            // Another machine: the sign-in screen's options, then the pair finds the team; the
            // messages are there before Tap to start.
            ManagerSignIn signIn = Boot();
            // The options open from the sign-in screen before any account is on this machine, so
            // they show the default voice text.
            signIn.OnButtonOptionSettingClicked();
            Assert.Equal("Standard voices", Panel<OptionPanel>().TextVoice.text);
            Panel<OptionPanel>().OnButtonClosedClicked();
            signIn.OnButtonFindMyAccountFastClicked();
            FindAccountFastPanel find = Panel<FindAccountFastPanel>();
            find.InputAccount.text = account;
            find.InputPassword.text = "abc123";
            find.OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            Assert.Equal(new[] { "Information", "Your account was found.", "OK" }, new[] { Panel<MessageBox>().TextTitle.text, Panel<MessageBox>().TextMessage.text, Panel<MessageBox>().TextConfirm.text });
            Panel<MessageBox>().OnButtonConfirmClicked();
            // Tap to start shows only once the found account's team name is on the server line.
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf && signIn.ServerUI.TextTeamName.text == "Momo"), Why());

            // The server list: the second server has no team of this account yet.
            signIn.OnServerCheckClicked();
            // The sign-in screen's own server line is also a ServerStatusUI and holds the current
            // server, so it is left out. Lines without Data are not servers to pick.
            Panel<ServerListPanel>().OnServerSelected(Item<ServerStatusUI>(x => x.Data != null && x.Status.Order == 2 && x != signIn.ServerUI));
            Panel<ServerListPanel>().OnButtonConfirmClicked();
            // Confirming the list writes the chosen server's number to PlayerPrefs.
            Assert.Equal(2, PlayerPrefs.GetInt(ZalviMex.NetworkData.ResponseServerList.ServerNumberLastTimeKey));
            Assert.Equal("Local 2", signIn.ServerUI.TextServerName.text);
            signIn.OnButtonTapToStartClicked();
            // The account has no team on server 2, so starting there asks for a new nickname
            // instead of going home.
            Assert.True(Run(() => Panel<CreateNickNamePanel>() != null), Why());

            // Back to the first server: Momo's home.
            signIn.OnServerCheckClicked();
            Panel<ServerListPanel>().OnServerSelected(Item<ServerStatusUI>(x => x.Data != null && x.Status.Order == 1 && x != signIn.ServerUI));
            Panel<ServerListPanel>().OnButtonConfirmClicked();
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(AtHome), Why());
            Assert.Equal("Momo", ManagerSave.Player.PlayerName);
        }

        [Fact]
        public void HarmlessMistake_EmptyOrWrongRecoveryPairChangesNothing()
        {
            ManagerSignIn signIn = Boot();
            signIn.OnButtonFindMyAccountFastClicked();
            FindAccountFastPanel find = Panel<FindAccountFastPanel>();
            // Both fields are empty here, so confirming must not reach the server at all.
            find.OnButtonConfirmClicked();
            // Thirty frames give a request, had one been sent, time to show in Requests before its
            // absence is checked.
            Frames(30);
            Assert.DoesNotContain(Requests, r => r.Contains("user/checkFast"));

            find.InputAccount.text = "A999999";
            find.InputPassword.text = "nothing1";
            find.OnButtonConfirmClicked();
            // A wrong pair still goes to the server, and the panel closes once the reply is
            // handled.
            Assert.True(Run(() => Panel<FindAccountFastPanel>() == null), Why());
            Assert.Contains(Requests, r => r.Contains("user/checkFast"));
            // The ?? lets a missing account ID and an empty one both count as nothing saved.
            Assert.Equal(string.Empty, ZalviMex.NetworkData.AccountHelper.Load().AccountID ?? string.Empty);
            Assert.False(signIn.TapToStartButton.gameObject.activeSelf);
        }

        [Fact]
        public void Job2_HomeVisitBadgesRoomsLocksRemindsDailyAndAnnouncement()
        {
            GameServer.Player ann = NewPlayer("Ann");
            GameServer.Player cid = NewPlayer("Cid");
            GameServer.Player dan = NewPlayer("Dan");
            GameServer.Player bob = NewPlayer("Bob");
            string bobPath = DataPath;
            bob.Friends.Add(ann.PlayerId);
            ann.Friends.Add(bob.PlayerId);
            bob.FriendAsks.Add(cid.PlayerId);
            bob.SendMail("Hello", "From Ann", "Ann", null, DateTime.UtcNow);

            // The debug menu passes the first tutorials, so the home shows all it offers.
            ManagerSignIn signIn = Boot(bobPath);
            // The tutorials are passed before Tap to start, so no tutorial covers the home screen.
            DebugTutorialMenu.ByPassMain();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf), Why());
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => Panel<LoadingPanel>() != null && Panel<LoadingPanel>().TextMessage.text.Length > 0), Why());
            // Either of the two tips may be shown, so both are accepted.
            Assert.Contains(Panel<LoadingPanel>().TextMessage.text, new[] { "Pets in your team wait for you in the base.", "Biscuits refill over time; each story step costs a few." });
            Assert.True(Run(AtHome), Why());
            // The daily reward and the announcement open some frames after the home screen, and
            // these frames let them come up.
            Frames(120);

            Assert.NotNull(Panel<DailyLoginRewardPanel>());
            Assert.Equal("1/2", Panel<AnnouncePanel>().TextPage.text);
            Assert.Contains("\"Ann\"", Screen);
            // Ann is a friend, so she is the visitor seen in the base and kept in this pref.
            Assert.Contains(ann.PlayerId, PlayerPrefs.GetString(MainGameBasePanel.strWhoComingPref));
            Assert.StartsWith("Choco:", MainGameBasePanel.Instance.Chocoremind.TextRemind.text);
            DockPanel dock = Panel<DockPanel>();
            // Entry 3 follows Bob's friend asks: one from Cid now, and two once Dan's ask is added
            // below.
            Assert.True(Run(() => dock.NotifyTextCounts[3].text == "1" && dock.NotifyImages[3].gameObject.activeSelf), Why());
            Assert.Equal(bob.Mails.Count.ToString(), dock.NotifyTextCounts[(int)DockPanel.E_DockNotify.Mail].text);

            // While the player stays, the badges follow the server (the invitations are fetched
            // again 10 s of clock time after the last: the clock goes on 15 s, frames go 30 s).
            bob.FriendAsks.Add(dan.PlayerId);
            Util.DateTimeHelper.SetServerTime(DateTime.UtcNow.AddSeconds(15).ToString("yyyy/MM/dd HH:mm:ss"));
            Assert.True(Run(() => dock.NotifyTextCounts[3].text == "2", 1200), Why());

            dock.OnButtonToRightRoomClicked();
            Assert.True(Run(() => MainGameBasePanel.Instance.Room == MainGameBasePanel.EBaseRoom.Right && dock.DockRoom == MainGameBasePanel.EBaseRoom.Right), Why());
            dock.OnButtonToLeftRoomClicked();
            Assert.True(Run(() => MainGameBasePanel.Instance.Room == MainGameBasePanel.EBaseRoom.Left), Why());

            MainGameBasePanel.Instance.OnButtonBaseEventClicked();
            Assert.Equal("This feature opens later in the story.", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            dock.OnButtonSnExchangeClicked();
            Assert.Equal("This feature is being prepared.", Panel<MessageBox>().TextMessage.text);
        }

        [Fact]
        public void Job3_SystemMenuOptionsVoiceLanguageStaffAndTerms()
        {
            NewPlayer("Momo");
            OpenSystemPanel();
            SystemPanel system = Panel<SystemPanel>();
            system.OnSettingButtonClicked();
            OptionPanel options = Panel<OptionPanel>();
            options.OnMusicButtonClicked();
            options.OnSoundButtonClicked();
            // Music and sound both start on. One click each turns them off, and the music switch
            // is stored as 0.
            Assert.Equal(0, PlayerPrefs.GetInt("OptionMusic"));
            Assert.True(Singleton<AudioSingleton>.Instance.IsBgmMuted);
            Assert.True(Singleton<AudioSingleton>.Instance.IsAudioMuted);

            options.OnButtonVoiceClicked();
            // The choice applies on the icon click. Cancel only closes the picker, and None stays.
            Panel<VoiceSelectPanel>().OnButtonVoiceClicked(Item<VoiceIcon>(x => x.VoiceKind == eVoiceKind.None));
            Panel<VoiceSelectPanel>().OnButtonCancelClicked();
            Assert.Equal(eVoiceKind.None, ManagerBundle.GameBundle.MyVoiceKind);
            Assert.True(Run(() => options.TextVoice.text == "No voices"), Why());

            options.OnLanguageButtonClicked();
            Panel<LanguagePanel>().OnButtonLanguageClicked(Item<LanguageItem>(x => x.Language == ELanguage.Ja));
            Panel<LanguagePanel>().OnButtonCloseClicked();
            // Switching to Japanese redraws the options panel that is still open, including its
            // voice text.
            Assert.Equal("日本語", options.CurrentLanguageText.text);
            Assert.Equal("ボイスなし", options.TextVoice.text);
            options.OnButtonCleanCacheClicked();
            // A new install has no cache, so cleaning only reports that.
            Assert.Equal("削除するキャッシュがありません。", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            options.OnButtonClosedClicked();

            system.OnStaffButtonClicked();
            StaffListPanel staff = Panel<StaffListPanel>();
            // One chat tapped alone brings no message. The thanks come only once every character's
            // chat has been tapped, which the second tap completes here.
            staff.OnCharactorButtonClicked(staff.TotalCharactors[0].transform.Find("Chat").GetComponent<UnityEngine.UI.Image>());
            Assert.Null(Panel<MessageBox>());
            staff.OnCharactorButtonClicked(staff.TotalCharactors[1].transform.Find("Chat").GetComponent<UnityEngine.UI.Image>());
            Assert.Equal("全員見つけたね！遊んでくれてありがとう。", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            staff.OnCloseButtonClicked();

            system.OnCSButtonClicked();
            Assert.Equal("サポート規約", Panel<TermsOfServicePanel>().TextTitle.text);
            Panel<TermsOfServicePanel>().OnButtonCloseClicked();
            system.OnAnnouceButtonClicked();
            Assert.Equal("基地へようこそ", Panel<AnnouncePanel>().TextTitle.text);
        }

        [Fact]
        public void Job4_ProfileShowsThePlayerAndChangesAvatarAndSupporter()
        {
            NewPlayer("Momo");
            // The character is added on the server side, so the next sign-in is what loads it into
            // the client.
            Me.Characters.Add(new GameServer.OwnedCharacter(11002, DateTime.UtcNow));
            SignInAgain();
            OpenSystemPanel();
            Panel<SystemPanel>().OnButtonPersonalClicked();
            PersonalPanel personal = Panel<PersonalPanel>();
            Assert.True(Run(() => personal.NumberFreeCrystal.TextNumber.text == "100"), Why());
            Assert.Equal("Momo", personal.PlayerName.text);
            Assert.Equal(Me.PlayerId, personal.TextMyId.text);
            Assert.Equal(Me.FriendCode, personal.TextFriendCode.text);

            personal.OnButtonEditorPictureClicked();
            // Icons of this type can be elsewhere on screen too, so only those under the picker
            // are taken.
            Panel<PickPlayerPicturePanel>().OnIconSelected(Item<PlayerPictureIcon>(x => x.Data != null && x.IconCode == 2 && x.GetComponentInParent<PickPlayerPicturePanel>() != null));
            Panel<PickPlayerPicturePanel>().OnButtonConfirmClicked();
            Assert.True(Run(() => Me.Avatar == 2), Why());
            // In this data avatar code 2 shows character 11002's picture, which is why 11002 was
            // given to the player first.
            Assert.True(Run(() => Panel<InspectPanel>().PlayerIcon.PictureUI.ImageIcon.sprite.name == "C11002"), Why());

            personal.OnButtonSupporterClicked();
            SelectCharacterPanel select = Panel<SelectCharacterPanel>();
            // Only icons in the panel's own list are taken, as with the picture icons.
            select.OnButtonCharacterClicked(Item<CharacterIcon>(x => x.Character != null && x.Character.DataID == 11002 && x.GetComponentInParent<SelectCharacterPanel>() != null));
            // A supporter choice changes both the server's Leader and the client's SupportId.
            Assert.True(Run(() => Me.Leader == 11002 && ManagerSave.Player.SupportId == 11002), Why());
        }

        [Fact]
        public void Job5_AnalyticsLogsAndNotificationsFollowTheirSwitches()
        {
            // The analytics calls are checked through what they print, so the console is captured.
            // The finally puts it back even when NewPlayer throws, so later tests keep their
            // output.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                NewPlayer("Momo");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[GoogleAnalytics] screen tsSignIn", log.ToString());
            Assert.Contains("[GoogleAnalytics] event SignIn/CreateAccount", log.ToString());
            Assert.Contains("[GoogleAnalytics] screen tsMainGame", log.ToString());
            // Signing up schedules a timer reward notification keyed "1401".
            Assert.Contains(NotificationHelper.ScheduledList, x => x.Type == NotificationHelper.ENofiticationType.TimerReward && x.Key == "1401");

            OpenSystemPanel();
            Panel<SystemPanel>().OnNotifyButtonClicked();
            NotifyOptionPanel notify = Panel<NotifyOptionPanel>();
            notify.OnOptionImageButtonClicked((int)NotificationHelper.ENofiticationType.TimerReward);
            Assert.Equal(0, PlayerPrefs.GetInt("TimerRewardOptionPrefs"));
            Assert.DoesNotContain(NotificationHelper.ScheduledList, x => x.Type == NotificationHelper.ENofiticationType.TimerReward);
            // Resending every timer reward schedules none while its switch is off, so the switch
            // is checked on each send, not only when it is flipped.
            NotificationHelper.SendAllTimerReward(ManagerData.GetAllTimerReward());
            Assert.DoesNotContain(NotificationHelper.ScheduledList, x => x.Type == NotificationHelper.ENofiticationType.TimerReward);

            // The All switch turns the Despatch switch off too and disables its button.
            notify.OnOptionImageButtonClicked((int)NotificationHelper.ENofiticationType.All);
            Assert.Equal(0, PlayerPrefs.GetInt("DespatchOptionPrefs"));
            Assert.False(notify.NotifyOptions.First(x => x.Type == NotificationHelper.ENofiticationType.Despatch).OptionButton.interactable);
        }

        [Fact]
        public void Job6_TutorialRunsToItsEndIsKeptByTheServerAndTheDebugMenuPassesAndAddsEvents()
        {
            NewPlayer("Momo");
            Assert.Equal("Welcome home! Your pets live in this base.", Panel<TutorialPanel>().TextMessage.text);
            Panel<TutorialPanel>().PanelButton.onClick.Invoke();
            Panel<TutorialPanel>().PanelButton.onClick.Invoke();
            Assert.True(Run(() => Panel<TutorialPanel>().TextMessage.text == "Adventure takes your team out on the story map."), Why());
            // Bit 1 of the server's Tutorial mask is what the server keeps for Main. The sign-in
            // below relies on it.
            Assert.Equal(1, Me.Tutorial & 1);
            // The first tutorial's end closes the black loading panel it ran over, so the badges are fetched.
            Assert.Null(Panel<LoadingPanel>());
            Assert.True(Run(() => Requests.Any(r => r.Contains("Info_NotifyTips"))), Why());

            // Another player on this device forgets its tutorial prefs; the server's save still says Main is done.
            PlayerPrefs.DeleteKey(TutorialManager.GetTutorialKey(E_TutorialFlag.Main));
            SignInAgain();
            // The player resumes at the second tutorial's text even though the local prefs were
            // deleted, so the state comes from the server's save.
            Assert.Equal("Adventure takes your team out on the story map.", Panel<TutorialPanel>().TextMessage.text);

            foreach (E_TutorialFlag flag in Enum.GetValues(typeof(E_TutorialFlag)))
                Assert.Equal("Finish", TutorialTableData.GetTableDatasAfterId(flag, 0).Last().Event);

            DebugTutorialMenu.ByPassAll();
            // ByPassAll marks every tutorial finished, including late ones such as EquipReform.
            Assert.True(Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform));
            new DebugTutorialMenu().PassEvent(2);
            Assert.True(Run(() => Me.EventsDone.Contains(2)), Why());
        }
    }
}
