using System;
using System.Linq;
using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of mail, despatch, album, special exchange, codes, timed rewards, achievements,
    /// daily missions and the daily login reward, driven through the game's own panels and
    /// handlers against the server stand-in.
    /// </summary>
    public class ActivityTests : Session
    {
        /// <summary>Presses OK on the open message box; returns its message.</summary>
        string Confirm()
        {
            Assert.True(Run(() => Panel<MessageBox>() != null, 200), Why());
            MessageBox box = Panel<MessageBox>();
            // Read before OK is pressed, so the caller checks the text the player saw.
            string message = box.TextMessage.text;
            box.OnButtonConfirmClicked();
            Frames(10);
            return message;
        }

        /// <summary>Waits for the reward panel to show its reward (a new pet's arrival and card closed on the way) and closes it.</summary>
        void TakeReward()
        {
            Assert.True(Run(() =>
            {
                // The arrival is passed only once its close button shows; Continue is not pressed
                // before that.
                if (Panel<ZalviMex.PetIsComing>() != null && Panel<ZalviMex.PetIsComing>().ButtonClose.gameObject.activeSelf)
                    Panel<ZalviMex.PetIsComing>().OnClickContinue();
                if (Panel<CharacterDetailPanel>() != null)
                    Panel<CharacterDetailPanel>().OnButtonCloseClicked();
                // Ready only when the confirm button is active, not merely when the panel exists.
                return Panel<RewardPanel>() != null && Panel<RewardPanel>().ButtonConfirm.gameObject.activeSelf;
            }, 600), Why());
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(10);
        }

        /// <summary>Checks that the screen print shows the text inText.</summary>
        void Shows(string inText)
        {
            // Each text in the print is quoted, so this matches a whole text: "1 / 7" does not
            // match inside "11 / 7".
            Assert.True(Screen.Contains("\"" + inText + "\""), "not on screen: " + inText + "\n" + Why());
        }

        static GeneralMailInfo Mail(string inTitle)
        {
            // Inactive entries are skipped, so only mails listed now match; First throws when no
            // mail has the title.
            return UnityEngine.Object.FindObjectsOfType<GeneralMailInfo>().First(x => x.gameObject.activeInHierarchy && x.MailTitleText.text == inTitle);
        }

        [Fact]
        public void MailboxListsTheGamesMailsTakesOneAndAllAndDeletesOne()
        {
            GameServer.Player momo = NewPlayer("Momo");
            // Kept before Bobo signs up, so the test can sign back in to Momo's data.
            string momoPath = DataPath;
            // A friend uses Momo's invitation code: Momo gets a reward by mail.
            NewPlayer("Bobo");
            Panel<DockPanel>().OnButtonOptionSettingClicked();
            Panel<SystemPanel>().OnButtonExchangeClicked();
            Panel<ExchangePanel>().InputFc.text = momo.FriendCode;
            Panel<ExchangePanel>().OnButtonFcClicked();
            TakeReward();

            SignInAgain(momoPath);
            int crystal = Me.Crystal;
            Panel<DockPanel>().OnButtonMailboxClicked();
            // Three mails: the two a new player gets and the invitation mail.
            Assert.True(Run(() => Panel<MailBoxPanel>() != null && Panel<MailBoxPanel>().MailInfos.Count == 3), Why());
            Shows("Welcome home!");
            Shows("Login reward");
            Shows("Bobo used your invitation code. Thank you!");

            // Take one: the invitation's crystals.
            Mail("Invitation used").OnButtonGotMailClicked();
            TakeReward();
            // The crystals must reach both the server's record and the local save.
            Assert.Equal(crystal + GameServer.Server.InvitationCrystal, Me.Crystal);
            Assert.Equal(crystal + GameServer.Server.InvitationCrystal, ManagerSave.Player.PlayerCrystal);
            // Three mails less the one taken.
            Assert.Equal(2, Panel<MailBoxPanel>().MailInfos.Count);

            // Open the letter and delete it.
            Mail("Welcome home!").OnButtonGotMailClicked();
            Shows("From: Pet Town");
            Panel<MailBoxPanel>().OnButtonMailDelClicked();
            Assert.Equal("The mail was deleted.", Confirm());
            // Only the login reward is left.
            Assert.Single(Panel<MailBoxPanel>().MailInfos);
            Assert.DoesNotContain(Me.Mails, x => x.Title == "Welcome home!");

            // Take all: the login reward, a pet.
            Panel<MailBoxPanel>().OnButtonTakeAllMailClicked();
            TakeReward();
            Assert.Empty(Me.Mails);
            Assert.NotNull(ManagerSave.Player.FindCharacter(14001));
            // Taking the last mail closes the mailbox.
            Assert.Null(Panel<MailBoxPanel>());
        }
        [Fact]
        public void DespatchSendsPetsFinishesNowOrWhenBackAndRelists()
        {
            NewPlayer("Momo");
            Panel<DockPanel>().OnButtonDespatchClicked();
            // Three missions are offered.
            Assert.True(Run(() => Panel<DespatchPanel>() != null && Panel<DespatchPanel>().GeneralDespatchInfos.Count == 3), Why());
            DespatchPanel panel = Panel<DespatchPanel>();
            GameServer.DespatchMission first = Me.Despatches[0];
            Shows(first.Name);

            // Send the pets on the first mission with a doubled reward, then bring them back now for crystals.
            int crystal = Me.Crystal;
            panel.OnSelectUnitClick(panel.GeneralDespatchInfos.Find(x => x.DespatchData.DataID == first.Id));
            panel.OnMemberIconButtonClicked(panel.FocusInfoData.Container.GetComponentsInChildren<DespatchMemberIcon>().First(x => x.CharID == 0));
            // The pet list of the mission must still be empty before the one-button start.
            Assert.All(panel.FocusInfoData.DespatchData.Pets, x => Assert.Equal(0, x));
            panel.OnOneButtonStartButtonClicked();
            panel.OnDoubleRewardButtonClicked();
            panel.OnButtonStartDespatchClicked();
            Confirm();
            Assert.True(Run(() => Panel<DespatchShowPanel>() != null), Why());
            Panel<DespatchShowPanel>().OnButtonSkipClicked();
            Assert.True(Run(() => Panel<DespatchShowPanel>() == null), Why());
            // Status 1 means the pets are out; the panel shows 2 once they are back.
            Assert.Equal(1, first.Status);
            // The 20 crystals pay for the doubled reward; the second send, not doubled, costs
            // nothing.
            Assert.Equal(crystal - 20, Me.Crystal);
            // A notification for the mission's return is scheduled, keyed by its id.
            Assert.Contains(NotificationHelper.ScheduledList, x => x.Type == NotificationHelper.ENofiticationType.Despatch && x.Key == first.Id.ToString());
            Assert.Equal(1, panel.FocusInfoData.Status);

            int coin = Me.Coin, toys = Me.Holds(GameServer.OwnerKind.Item, 30001);
            panel.OnFastFinishButtonClicked();
            Confirm();
            Assert.True(Run(() => Panel<DespatchShowPanel>() != null), Why());
            Panel<DespatchShowPanel>().OnButtonSkipClicked();
            TakeReward();
            Assert.DoesNotContain(Me.Despatches, x => x.Id == first.Id && x.Status == 1);
            // The reward can be of several kinds, so any gain of coin, toy 30001, material or
            // ticket passes.
            Assert.True(Me.Coin > coin || Me.Holds(GameServer.OwnerKind.Item, 30001) > toys || Me.Materials.Count > 0 || Me.Tickets.Count > 0);
            Assert.True(Me.Character(11001).AllExp > 0);
            // The server's experience and the saved total must agree.
            Assert.Equal(Me.Character(11001).AllExp, ManagerSave.Player.FindCharacter(11001).TotalExp);
            // Finishing now counts as one skip.
            Assert.Equal(1, ManagerSave.Player.DespatchSkipCount);

            // Send them again without doubling; with the despatch clock a day ahead they are back at once.
            Server.DespatchClockOffset = TimeSpan.FromDays(1);
            GameServer.DespatchMission second = Me.Despatches[0];
            crystal = Me.Crystal;
            panel.OnSelectUnitClick(panel.GeneralDespatchInfos.Find(x => x.DespatchData.DataID == second.Id));
            panel.OnOneButtonStartButtonClicked();
            panel.OnButtonStartDespatchClicked();
            Assert.True(Run(() => Panel<DespatchShowPanel>() != null), Why());
            Panel<DespatchShowPanel>().OnButtonSkipClicked();
            // Both must hold: the mission marked out on the server and the show closed.
            Assert.True(Run(() => second.Status == 1 && Panel<DespatchShowPanel>() == null), Why());
            Assert.Equal(crystal, Me.Crystal);
            Assert.Equal(2, panel.FocusInfoData.Status);
            panel.OnButtonFinishDespatchClicked();
            Assert.True(Run(() => Panel<DespatchShowPanel>() != null), Why());
            Panel<DespatchShowPanel>().OnButtonSkipClicked();
            TakeReward();
            Assert.DoesNotContain(Me.Despatches, x => x.Id == second.Id && x.Status == 1);

            // Refresh the waiting missions for crystals.
            crystal = Me.Crystal;
            panel.OnRefreshDespatchButtonClicked();
            Confirm();
            // One refresh used, for 20 crystals, leaves 4 of 5.
            Assert.True(Run(() => ManagerSave.Player.DespatchReCount == 1), Why());
            Assert.Equal(crystal - 20, Me.Crystal);
            Shows("Refreshes left: 4/5");
            // Compared as sorted ids, so only the set of missions matters, not their order.
            Assert.Equal(Me.Despatches.ConvertAll(x => x.Id).OrderBy(x => x), panel.GeneralDespatchInfos.ConvertAll(x => x.DespatchData.DataID).OrderBy(x => x));
        }
        [Fact]
        public void AlbumShowsItsPagesTheActiveBondingAndGivesAComboPrize()
        {
            NewPlayer("Momo");
            // A new player has no combo prizes waiting.
            Assert.Equal("0", MainGameBasePanel.Instance.NewNotifyText.text);

            // The login reward brings Tofu: the bonding of Mochi and Tofu (and Sesame) comes alive.
            Panel<DockPanel>().OnButtonMailboxClicked();
            Assert.True(Run(() => Panel<MailBoxPanel>() != null && Panel<MailBoxPanel>().MailInfos.Count == 2), Why());
            Mail("Login reward").OnButtonGotMailClicked();
            TakeReward();
            Assert.True(Run(() => Panel<AlbumBondingActivePanel>() != null), Why());
            Shows("Best friends");
            Shows("Always HP+10 ATK+2 DEF+2");
            // The bonding panel closes without any button being pressed.
            Assert.True(Run(() => Panel<AlbumBondingActivePanel>() == null), Why());

            // At home next time the album button shows the combos whose prizes wait.
            SignInAgain();
            // Two combos wait, and the button's text and count agree.
            Assert.Equal("2", MainGameBasePanel.Instance.NewNotifyText.text);
            Assert.Equal(2, MainGameBasePanel.Instance.AlbumNewCount);

            // Pets (4 of 5 owned), enemies (one unlocked), story, wiki.
            MainGameBasePanel.Instance.OnButtonAlbumClicked();
            Assert.True(Run(() => Panel<AlbumPanel>() != null && Panel<AlbumPanel>().Currentpage == AlbumPanel.eAlbumPage.Character), Why());
            AlbumPanel album = Panel<AlbumPanel>();
            Shows("Collected 4/5");
            Shows("Mugi");
            album.CharacterPage.OnEnemyClick();
            Shows("Collected 1/2");
            Shows("Stray Crow");
            album.SetDefaultPage((int)AlbumPanel.eAlbumPage.Story);
            Shows("Prologue");
            Shows("A New Home");
            album.SetDefaultPage((int)AlbumPanel.eAlbumPage.Wiki);
            Assert.True(album.WikiPage.gameObject.activeInHierarchy);

            // The combo page puts the combo whose prize waits first; take it.
            int crystal = Me.Crystal;
            album.SetDefaultPage((int)AlbumPanel.eAlbumPage.TeamCombo);
            Shows("Collected 0/2");
            Assert.Equal(1, album.ComboPage.DetailPage.IconData.ID);
            Assert.True(album.ComboPage.DetailPage.ButtonObject.activeSelf);
            album.ComboPage.OnGetPrizeClick(album.ComboPage.DetailPage);
            TakeReward();
            // The combo's prize is 20 crystals.
            Assert.Equal(crystal + 20, Me.Crystal);
            Assert.Contains(Me.AlbumFlags, x => x[0] == 1 && x[1] == 1);
            Shows("Collected 1/2");
            // The next waiting combo comes first, and the count drops from 2 to 1.
            Assert.Equal(2, album.ComboPage.DetailPage.IconData.ID);
            Assert.Equal("1", MainGameBasePanel.Instance.NewNotifyText.text);
        }
        [Fact]
        public void TimedRewardShowsItsButtonWhileTheWindowIsOpenAndGivesTheReward()
        {
            NewPlayer("Momo");
            TimerRewardUI timer = Panel<DockPanel>().TimerRewardUi;
            // The button has to show first, within the wait of 200.
            Assert.True(Run(() => timer.ButtonTimerReward.gameObject.activeSelf, 200), Why());
            // The window spans the whole day, so the test holds at any hour.
            Shows("00:00~23:59");
            timer.OnButtonTimerRewardClicked();
            TakeReward();
            // Three of coupon 1401, on the server and in the save.
            Assert.Equal(3, Me.Holds(GameServer.OwnerKind.Ticket, 1401));
            Assert.Equal(3, ManagerSave.Player.GetTicketCount(1401));
            Assert.Contains(NotificationHelper.ScheduledList, x => x.Type == NotificationHelper.ENofiticationType.TimerReward && x.Key == "1401");
            // Once the reward is taken, the button is hidden again within 70 frames.
            Frames(70);
            Assert.False(timer.ButtonTimerReward.gameObject.activeSelf);
        }

        [Fact]
        public void SpecialExchangeTradesFairCouponsForPrizes()
        {
            NewPlayer("Momo");
            // The timed reward gives the three coupons 1401 spent below.
            Panel<DockPanel>().TimerRewardUi.OnButtonTimerRewardClicked();
            TakeReward();

            Assert.True(Panel<DockPanel>().ButtonSpecialExchange.gameObject.activeSelf);
            Panel<DockPanel>().OnButtonActivityClicked();
            // The panel is read only after the exchange info was asked for and 10 frames have
            // passed.
            Assert.True(Run(() => Requests.Any(x => x.Contains("activity/getExchangeInfo"))), Why());
            Frames(10);
            SpecialExchangePanel panel = Panel<SpecialExchangePanel>();
            Assert.Equal("3", panel.DetailOne.GetComponentsInChildren<ActivityExangeIcon>()[0].TextRestCount.text);
            Shows("2020/01/01 00:00");

            // Two coupons for a bone toy; the pet costs three, and one is left.
            ActivityExangeIcon[] icons = panel.DetailOne.Container.GetComponentsInChildren<ActivityExangeIcon>();
            panel.DetailOne.OnIconClicked(icons[0]);
            TakeReward();
            Assert.Equal(1, Me.Holds(GameServer.OwnerKind.Item, 30001));
            // Three coupons less the two spent leaves one.
            Assert.Equal(1, Me.Holds(GameServer.OwnerKind.Ticket, 1401));
            Assert.Equal(1, ManagerSave.Player.GetTicketCount(1401));
            // The toy's remaining count drops from 3 to 2.
            Assert.Equal("2", icons[0].TextRestCount.text);
            panel.DetailOne.OnIconClicked(icons[1]);
            Assert.Equal("You do not have enough coupons.", Confirm());
            // The refused trade gives no pet.
            Assert.Null(Me.Character(14002));
        }

        [Fact]
        public void ExchangePanelRedeemsASerialCodeAndAFriendsInvitationCode()
        {
            GameServer.Player momo = NewPlayer("Momo");
            NewPlayer("Bobo");
            Panel<DockPanel>().OnButtonOptionSettingClicked();
            Panel<SystemPanel>().OnButtonExchangeClicked();
            ExchangePanel panel = Panel<ExchangePanel>();

            int crystal = Me.Crystal, coin = Me.Coin;
            panel.InputSerial.text = "WELCOME";
            // The change handler is called by hand; it is what enables the button.
            panel.OnInputSerailChanged("WELCOME");
            Assert.True(panel.ButtonSerial.interactable);
            panel.OnButtonSerailClicked();
            TakeReward();
            Assert.Equal(crystal + 30, Me.Crystal);
            // The coin is checked in the local save, the crystals on the server.
            Assert.Equal(coin + 1000, ManagerSave.Player.PlayerCoin);
            // A code that was accepted clears the input.
            Assert.Equal("", panel.InputSerial.text);

            panel.InputFc.text = momo.FriendCode;
            panel.OnButtonFcClicked();
            TakeReward();
            Assert.Equal(crystal + 30 + GameServer.Server.InvitationCrystal, Me.Crystal);
            Assert.True(ManagerSave.Player.FcGiftTaken);
            // An invitation code is taken only once, so its button turns off.
            Assert.False(panel.ButtonFc.interactable);
            // The inviter gets the mail, naming the friend.
            Assert.Contains(momo.Mails, x => x.Title == "Invitation used" && x.Content.Contains("Bobo"));
        }

        [Fact]
        public void ActivityRankingAndPraiseComeFromThePlayers()
        {
            // No screen of the game opens them: the requests are sent as their Connect methods do.
            NewPlayer("Momo");
            NewPlayer("Bobo");
            // Bobo, the player now signed in, has 2 for 1402 and Momo has 0, so Bobo ranks first
            // and Momo second.
            Me.ExchangesDone[1402] = new[] { 2, 0 };
            bool done = false;
            // done is set only when the reply both succeeded and says the list is complete.
            ManagerConnect.ActivityRankingInfo.GetActivityRankingTop(1402, 1, 10, (ok, end) => done = ok && end);
            Assert.True(Run(() => done), Why());
            Assert.Equal(1, ManagerSave.Player.MyActivityBattleRankingInfos[0].ActivityBattleRank);
            Assert.Equal(2, ManagerSave.Player.MyActivityBattleRankingInfos[0].ActivityBattleScore);
            ZalviMex.NetworkData.RankData momo = ManagerSave.Player.ActivityRankdataList.Find(x => x.rank_id == 1402).rankdata_list.Find(x => x.rank == 2);
            Assert.Equal("Momo", momo.playername);
            Assert.Equal(0, momo.score);
            Assert.Equal(11001, momo.character_id);

            ZalviMex.NetworkData.ResponsePraise praise = null;
            ManagerConnect.Info.RequestPraise((ok, response) => praise = response);
            Assert.True(Run(() => praise != null), Why());
            // The first praise is allowed, with a game count of 0.
            Assert.True(praise.pipigood.Allow);
            Assert.Equal(0, praise.pipigood.game);
            praise = null;
            ManagerConnect.Info.RequestPraise((ok, response) => praise = response);
            Assert.True(Run(() => praise != null), Why());
            // The second is refused and counts 1.
            Assert.False(praise.pipigood.Allow);
            Assert.Equal(1, praise.pipigood.game);
        }

        [Fact]
        public void AchievementsShowProgressFromTheFlagsAndGiveAFinishedOnesGift()
        {
            NewPlayer("Momo");
            // The first login day finishes "Homebody": the dock counts it.
            Assert.True(Run(() => Panel<DockPanel>().NotifyTextCounts[0].gameObject.activeSelf, 200), Why());
            // One achievement, "Homebody", waits to be taken.
            Assert.Equal("1", Panel<DockPanel>().NotifyTextCounts[0].text);

            Panel<DockPanel>().OnButtonAchievemntClicked();
            Assert.True(Run(() => Panel<AchievementInfoPanel>() != null), Why());
            AchievementInfoPanel panel = Panel<AchievementInfoPanel>();
            Shows("Homebody");
            Shows("1 / 1");
            Shows("Explorer");
            Shows("0 / 3");
            // "Regular" follows "Homebody", which is done.
            Shows("Regular");
            Shows("1 / 7");

            int crystal = Me.Crystal;
            AchievementInfo homebody = panel.AchievementInfos.First(x => x.Achievement.DataID == 1);
            Assert.True(homebody.GotAchievementButton.gameObject.activeSelf);
            panel.OnGotAchievementButtonClick(homebody);
            TakeReward();
            // Homebody's gift is 10 crystals.
            Assert.Equal(crystal + 10, Me.Crystal);
            // Status 2 marks a gift as taken.
            Assert.Equal(2, Me.Achievements.Find(x => x.Id == 1).Status);
            Assert.False(panel.AchievementInfos.First(x => x.Achievement.DataID == 1).GotAchievementButton.gameObject.activeSelf);
            // With none waiting, the dock hides its count.
            Assert.False(Panel<DockPanel>().NotifyTextCounts[0].gameObject.activeSelf);
        }

        [Fact]
        public void DailyMissionsCountTodaysDeedsAndGiveTheirGifts()
        {
            NewPlayer("Momo");
            // Three daily missions start out counted on the dock.
            Assert.Equal("3", Panel<DockPanel>().NotifyTextCounts[2].text);
            // Today's first mail gift.
            Panel<DockPanel>().OnButtonMailboxClicked();
            Assert.True(Run(() => Panel<MailBoxPanel>() != null && Panel<MailBoxPanel>().MailInfos.Count == 2), Why());
            Mail("Login reward").OnButtonGotMailClicked();
            TakeReward();
            // The new pet's bonding panel must close before the mailbox is closed.
            Assert.True(Run(() => Panel<AlbumBondingActivePanel>() == null), Why());
            Panel<MailBoxPanel>().OnButtonCloseClicked();

            MainGameBasePanel.Instance.bCanSyncServer = true;
            Panel<DockPanel>().OnButtonDailyAchievemntClicked();
            Assert.True(Run(() => Panel<DailyInfoPanel>() != null), Why());
            DailyInfoPanel panel = Panel<DailyInfoPanel>();
            Shows("Daily mail");
            Shows("All done");
            Shows("1 / 2");
            DailyInfo mail = panel.DailyInfos.First(x => x.Achievement.DataID == 12);
            DailyInfo allDone = panel.DailyInfos.First(x => x.Achievement.DataID == 13);
            Assert.True(mail.GotAchievementButton.gameObject.activeSelf);
            // "All done" cannot be claimed while other missions are open.
            Assert.False(allDone.GotAchievementButton.interactable);

            int friendCoin = Me.FriendCoin;
            panel.OnGotDailyButtonClick(mail);
            TakeReward();
            // The daily mail mission gives 5 friend coins.
            Assert.Equal(friendCoin + 5, Me.FriendCoin);
            Assert.Equal(2, Me.Achievements.Find(x => x.Id == 12).Status);
            Assert.False(panel.DailyInfos.First(x => x.Achievement.DataID == 12).GotAchievementButton.gameObject.activeSelf);
        }

        [Fact]
        public void DailyLoginRewardShowsOncePerServerDayAndFromTheDock()
        {
            NewPlayer("Momo");
            // Past the tutorials the panel opens on the way home, once a server day.
            foreach (E_TutorialFlag flag in Enum.GetValues(typeof(E_TutorialFlag)))
                Util.FrameworkManager.GetFramework<TutorialManager>().SaveFinsihed(flag);
            SignInAgain();
            Assert.NotNull(Panel<DailyLoginRewardPanel>());
            DailyLoginRewardPanel panel = Panel<DailyLoginRewardPanel>();
            // A week of seven days: today is marked, day 2 shows as tomorrow.
            Assert.Equal(7, panel.DailyInfos.Count);
            Shows("Today");
            Shows("Day 2");
            Assert.True(panel.DailyInfos[0].BlackBGImage.gameObject.activeSelf);
            Assert.True(panel.DailyInfos[1].TomorrowImage.gameObject.activeSelf);
            panel.OnButtonCloseClicked();

            SignInAgain();
            // On the same server day the panel does not open again by itself.
            Assert.Null(Panel<DailyLoginRewardPanel>());
            Panel<DockPanel>().OnButtonLoginRewardClicked();
            // The dock button still opens it.
            Assert.NotNull(Panel<DailyLoginRewardPanel>());
            Shows("Today");
        }

        [Fact]
        public void AnUnfinishedAchievementOrAnEmptyOrUnknownCodeIsRefusedAndNothingChanges()
        {
            NewPlayer("Momo");
            int crystal = Me.Crystal;
            Panel<DockPanel>().OnButtonAchievemntClicked();
            Assert.True(Run(() => Panel<AchievementInfoPanel>() != null), Why());
            AchievementInfoPanel achievements = Panel<AchievementInfoPanel>();
            achievements.OnGotAchievementButtonClick(achievements.AchievementInfos.First(x => x.Achievement.DataID == 3));
            Assert.Equal("This cannot be claimed yet.", Confirm());
            // A missing record counts as status 0.
            Assert.Equal(0, Me.Achievements.Find(x => x.Id == 3)?.Status ?? 0);
            achievements.OnCloseButtonClicked();

            Panel<DockPanel>().OnButtonOptionSettingClicked();
            Panel<SystemPanel>().OnButtonExchangeClicked();
            ExchangePanel codes = Panel<ExchangePanel>();
            // An empty code disables the button; the click below still checks that the server
            // refuses it.
            codes.OnInputSerailChanged("");
            Assert.False(codes.ButtonSerial.interactable);
            string[] wrong = { "", "NOSUCHCODE" };
            for (int i = 0; i < wrong.Length; i++)
            {
                codes.InputSerial.text = wrong[i];
                codes.OnButtonSerailClicked();
                // Waiting for more than i refusals ties each wait to this code's own refusal.
                Assert.True(Run(() => Requests.Count(x => x.Contains("register/codes refused 1401")) > i), Why());
            }
            // Players cannot use their own invitation code.
            codes.InputFc.text = Me.FriendCode;
            codes.OnButtonFcClicked();
            Assert.True(Run(() => Requests.Any(x => x.Contains("info/useInvitation refused 1401"))), Why());
            Frames(10);
            Assert.Null(Panel<RewardPanel>());
            Assert.Equal(crystal, Me.Crystal);
            Assert.Equal(crystal, ManagerSave.Player.PlayerCrystal);
            Assert.Empty(Me.CodesUsed);
            Assert.False(ManagerSave.Player.FcGiftTaken);
            // A refused code stays in the input, unlike an accepted one.
            Assert.Equal("NOSUCHCODE", codes.InputSerial.text);
        }
    }
}
