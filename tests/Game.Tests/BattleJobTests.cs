using System.Linq;
using UGui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of the battle and of PvP, each from the home
    /// screen through the game's own handlers against the server stand-in.
    /// </summary>
    public class BattleJobTests : StorySession
    {
        readonly ITestOutputHelper output;
        public BattleJobTests(ITestOutputHelper inOutput) { output = inOutput; }

        /// <summary>A new player who won these battles on Easy with every star (their events done) and holds battle items, signed in again.</summary>
        GameServer.Player Veteran(string inName, params int[] inWon)
        {
            NewPlayer(inName);
            GameServer.Player me = Me;
            foreach (int id in inWon)
            {
                GameServer.BattleStars flag = new GameServer.BattleStars { BattleId = id };
                // All three stars are set, which stage select shows as FinishedStar3 and counts as
                // 3.
                flag.Stars[0] = flag.Stars[1] = flag.Stars[2] = true;
                me.BattleFlags.Add(flag);
                // A finished event makes stage select offer a replay ("Once more") instead of
                // sending the player to the story map.
                me.EventsDone.Add(id);
            }
            me.Items[30101] = 3;
            me.Items[30102] = 2;
            // Every server-side edit above must come before this sign-in, or the client keeps the
            // fresh player it loaded at creation.
            SignInAgain();
            // The battle tutorials were played on this device.
            foreach (E_TutorialFlag flag in new[] { E_TutorialFlag.MainPart2, E_TutorialFlag.MainPart3, E_TutorialFlag.EditTeam2 })
                Util.FrameworkManager.GetFramework<TutorialManager>().SaveFinsihed(flag);
            // The server-side player is returned so tests can check server state after each step.
            return me;
        }

        static MainBattleStageUI StageSelect()
        {
            MainGameBasePanel.Instance.OnButtonQuestClicked();
            // Ten frames let the panel build before it is read.
            Frames(10);
            return Panel<MainBattleStageUI>();
        }

        static StageEntryHandler Stage(int inEventId)
        {
            // First throws when no active entry has this event id. Entries that are not active in
            // the hierarchy are ignored, so only the chapter on screen counts.
            return Object.FindObjectsOfType<StageEntryHandler>().First(x => x.gameObject.activeInHierarchy && x.EventID == inEventId);
        }

        /// <summary>The lines of the screen print under the first object of that name (its own line first).</summary>
        static string Part(string inName)
        {
            string[] lines = Screen.Split('\n');
            // Only the first match counts. The name must be the whole trimmed line or be followed
            // by a space, so "StageEntryPrefab_1" does not also match a line starting
            // "StageEntryPrefab_10".
            int start = System.Array.FindIndex(lines, l => l.Trim() == inName || l.Trim().StartsWith(inName + " "));
            // An unknown name gives an empty string. A Contains on it then fails, and a
            // DoesNotContain on it passes.
            if (start < 0)
                return string.Empty;
            int indent = lines[start].Length - lines[start].TrimStart().Length;
            int end = start + 1;
            // A following line belongs to the found object only while it is indented deeper. The
            // first line at the same or a smaller indent ends the part. For example, with "  A", "
            // B", "  C", Part("A") gives "  A\n    B".
            while (end < lines.Length && lines[end].Length - lines[end].TrimStart().Length > indent)
                end++;
            return string.Join("\n", lines, start, end - start);
        }

        [Fact]
        public void Job1_StageSelectShowsChaptersStarsLocksAndDifficulties()
        {
            GameServer.Player me = Veteran("Rex", 101);
            MainBattleStageUI ui = StageSelect();
            Assert.Contains("ChapterName \"Chapter 1 The Park\"", Screen);
            // Park Gate won with its three stars; First Walk open, not won; chapter 2 and Hard locked.
            string park = Part("StageEntryPrefab_0");
            Assert.Contains("\"Park Gate\"", park);
            Assert.Contains("FinishedStar3", park);
            Assert.Contains("\"First Walk\"", Part("StageEntryPrefab_1"));
            Assert.DoesNotContain("FinishedStar", Part("StageEntryPrefab_1"));
            Assert.Equal("3", ui.StarCount.text);
            // Next stays disabled while chapter 2 is locked.
            Assert.False(ui.ButtonNext.interactable);
            // The Hard toggle is absent while First Walk is still unwon.
            Assert.DoesNotContain("DifficultyToggle1", Screen);

            // With First Walk won too, on its map where stage select sends the player, chapter 2 opens (the latest, shown first) and chapter 1 offers Hard.
            ui.OnButtonMainBattleStageUIClicked(Stage(2));
            // An unfinished stage asks before sending the player to its story map, and confirming
            // opens map 20006.
            ui.OnButtonMainBattleStageLaunchClicked();
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(OnMap("20006"), Why());
            WinBattle("Crow");
            TalkThrough();
            Assert.True(Run(() => Panel<BookPanel>() != null, 300), Why());
            Panel<BookPanel>().OnButtonCloseClicked();
            // The panels after the win are closed in the order they come up.
            Panel<SystemOpenHintPanel>().OnButtonCloseClicked();
            Panel<EventPanel>().OnReturnToBaseButtonClicked();
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(AtHome, 1500), Why());
            ui = StageSelect();
            Assert.Contains("ChapterName \"Chapter 2 The River\"", Screen);
            Assert.Contains("\"River Bank\"", Part("StageEntryPrefab_0"));
            Assert.True(ui.ButtonPrev.interactable);
            ui.OnButtonPrevClicked();
            Assert.Contains("ChapterName \"Chapter 1 The Park\"", Screen);
            // Chapter 1 now counts Park Gate's three stars plus whatever stars the server gave
            // First Walk on Easy; the win need not earn all of them.
            Assert.Equal((3 + me.Stars(2, 0).Stars.Count(x => x)).ToString(), ui.StarCount.text);
            Assert.Contains("DifficultyToggle1", Screen);
            ui.OnButtonDifficultyHardCkicked(true);
            Assert.Equal(eBattleDifficulty.Hard, ui.CurrentChapter.DifficultyType);
            // Hard keeps its own stars, so nothing is marked won on Hard yet.
            Assert.DoesNotContain("FinishedStar", Part("StageEntryPrefab_0"));
            Assert.Equal("0", ui.StarCount.text);
            // Hard's cost shows for the stage in focus.
            Assert.Contains("BisuitCost \"6\"", Screen);
            ui.OnButtonNextClicked();
            Assert.Contains("ChapterName \"Chapter 2 The River\"", Screen);
            output.WriteLine(Why());
        }

        [Fact]
        public void Job2_ClearedStageReplaysItsEventUnclearedGoesToItsStoryMap()
        {
            Veteran("Rex", 101);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonMainBattleStageUIClicked(Stage(101));
            Assert.Contains("LanuchMainBattleText \"Once more\"", Screen);
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<BattlePreparePanel>() != null, 60), Why());
            Assert.Contains("TextBattleName \"Park Gate\"", Screen);
            Assert.Equal(101, ManagerTempInfo.Temp.NewBattleCache.EventID);
            Panel<BattlePreparePanel>().OnPanelClose();

            ui.OnButtonMainBattleStageUIClicked(Stage(2));
            Assert.Contains("LanuchMainBattleText \"Go to the map\"", Screen);
            ui.OnButtonMainBattleStageLaunchClicked();
            MessageBox ask = CanvasControl.Instance.FindPanel<MessageBox>();
            Assert.Contains("TextMessage \"" + LocalizeManager.Instance.GetMessage("EventPanel_RequestToMainStoryMap") + "\"", Screen);
            ask.OnButtonConfirmClicked();
            // Loading the story scene may take up to 600 frames.
            Assert.True(Run(() => SceneManager.GetActiveScene().name == "tsMainEvent", 600), Why());
            Assert.Contains(Requests, r => r.Contains("Info_SyncEnterMap {\"id\":\"20006\"}"));
        }

        /// <summary>Opens the prepare page of a won stage of chapter 1 from stage select.</summary>
        static PrepareMissionPage Prepare(int inEventId)
        {
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonMainBattleStageUIClicked(Stage(inEventId));
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 60));
            return Panel<PrepareMissionPage>();
        }

        [Fact]
        public void Job3_PrepareSuggestsItemsRefillsThemPicksAHelperAndWarns()
        {
            GameServer.Player ally = NewPlayer("Ally");
            GameServer.Player me = Veteran("Rex", 101);
            me.Friends.Add(ally.PlayerId);
            PrepareMissionPage page = Prepare(101);
            Assert.Contains("TextMembers0 \"Mochi Lv.1\"", Screen);

            // Without items the game asks before it starts; the player goes back to pick some.
            page.OnButtonStartClicked();
            Assert.Contains("No battle item is picked. Start anyway?", Screen);
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonCancelClicked();
            page.OnButtonAdviceItemClicked();
            Assert.Contains("TextItems0 \"Heal Treat x3\"", Screen);

            // The items in the slots refilled for crystals.
            page.OnButtonSupplyClicked();
            Assert.True(Run(() => Screen.Contains("TextItems0 \"Heal Treat x6\"")), Why());
            // The refill costs 5 crystals.
            Assert.Equal(GameServer.Player.StartCrystal - 5, me.Crystal);
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();

            // No helper picked: the game asks; the player picks the friend's pet instead.
            page.OnButtonStartClicked();
            Assert.Contains("No friend helper is picked. Start anyway?", Screen);
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonCancelClicked();
            page.OnButtonFriendClicked();
            Assert.True(Run(() => Panel<FriendIcon>() != null), Why());
            output.WriteLine(Screen);
            FriendIconListUI list = Panel<FriendIconListUI>();
            list.OnIconClicked(Panel<FriendIcon>());
            Frames(5);
            Assert.Contains("TextFriend \"Ally\"", Screen);
            // Picking and refilling items sends no item use; items are only spent when the battle
            // starts.
            Assert.DoesNotContain(Requests, r => r.Contains("Revision_UseItem"));
        }

        [Fact]
        public void Job4_StartPaysTheStageAndOpensTheBattleOnItsScenery()
        {
            GameServer.Player me = Veteran("Rex", 101);
            PrepareMissionPage page = Prepare(101);
            page.OnButtonAdviceItemClicked();
            StartBattle(page);
            // The picked items are reported as used when the battle starts.
            Assert.Contains(Requests, r => r.Contains("Revision_UseItem {\"useitems\":[\"30101\""));
            Assert.Contains(Requests, r => r.Contains("Battle_NewBegin {\"difficulty\":0,\"event_id\":101,\"battle_id\":101"));
            Assert.Equal("tsMainBattle", SceneManager.GetActiveScene().name);
            // An Easy stage costs 5 biscuits from a full stock.
            Assert.Equal(GameServer.Player.BiscuitMax - 5, me.Biscuit);
            // The client's save must match the server after paying.
            Assert.Equal(me.Biscuit, ManagerSave.Player.PlayerBiscuit);
            // The battle's drops are copied into the client's battle cache.
            Assert.Equal(me.Battle.Drops.Count, ManagerTempInfo.Temp.NewBattleCache.DropGift.Count);
            Assert.Contains("20006(Clone)", Screen);
            Assert.Contains("CountText \"3\"", Screen);
        }

        [Fact]
        public void Job5_FightRunsWavesTalkBossItemsSkillPauseAndSavesEachWave()
        {
            // The pebbles stay in the second slot from an earlier battle.
            Veteran("Rex", 101, 2).UsingItems[1] = "30102";
            SignInAgain();
            MainBattleStageUI ui = StageSelect();
            // The latest open chapter is shown first; Prev goes back to chapter 1, where stage 2
            // is.
            ui.OnButtonPrevClicked();
            ui.OnButtonDifficultyHardCkicked(true);
            ui.OnButtonMainBattleStageUIClicked(Stage(2));
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 60), Why());
            Panel<PrepareMissionPage>().OnButtonAdviceItemClicked();
            GameBattleMode mode = StartBattle(Panel<PrepareMissionPage>());
            // Auto: the boss intro goes on by itself.
            mode.GetViewSysmte.OnAutoClick();
            FighterCommander mochi = mode.PlayerFighters[0];
            System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
            bool paused = false, held = false, itemUsed = false, skillUsed = false, cutIn = false;
            // The loop is capped at 3000 frames and ends as soon as the game is over.
            for (int i = 0; i < 3000 && !mode.IsGameOver; i++)
            {
                Frames(1);
                if (Panel<TalkPanel>() != null)
                {
                    seen.Add(Part("TalkPanel"));
                    Panel<TalkPanel>().NormalUI.OnClickNext();
                }
                // The boss banner is recorded only once, though it stays up for several frames.
                if (Panel<BossIsComing>() != null && !seen.Exists(x => x.Contains("BossIsComing")))
                    seen.Add(Part("BossIsComing"));
                if (Screen.Contains("\"Squeal\"") && !seen.Contains("Squeal"))
                    seen.Add("Squeal");
                // The pause, item and skill steps only run once the fight has started; talk and
                // banners are read before that.
                if (!mode.IsStartFight)
                    continue;
                if (!paused)
                {
                    mode.GetViewSysmte.OnSettingPauseClick();
                    Assert.True(mode.IsPause);
                    seen.Add(Part("BattlePausePanel"));
                    Panel<BattlePausePanel>().OnFightClick();
                    Assert.False(mode.IsPause);
                    paused = true;
                }
                if (!held)
                {
                    // Pressed on one slot, held on the next until its hint shows: nothing is used.
                    Assert.Contains("CountText \"2\"", Part("ItemUnit (1)"));
                    // Pressed on slot 0, the pointer leaves it and rests on slot 1 for 11 frames
                    // until the hint shows. Releasing then must use neither item, so the count
                    // stays 2.
                    Panel<UIItemController>().OnTriggerPointDown(0);
                    Panel<UIItemController>().OnTriggerPointExit(0);
                    Panel<UIItemController>().OnTriggerPointEnter(1);
                    Frames(11);
                    Panel<UIItemController>().OnTriggerPointUp(0);
                    Assert.Contains("CountText \"2\"", Part("ItemUnit (1)"));
                    held = true;
                }
                // The item waits until Mochi has lost HP, so the heal can be seen bringing HP back
                // to the full total.
                if (!itemUsed && mochi.Hp < mochi.TempTotalHP)
                {
                    // The filled slot shows the item's picture and holds its hint.
                    Assert.Contains("ItemImage [Picture_30101]", Part("ItemUnit (0)"));
                    Assert.Contains("SimpleHintObject", Part("ItemUnit (0)"));
                    Panel<UIItemController>().ProcessItemClick(0);
                    Assert.Equal(mochi.TempTotalHP, mochi.Hp);
                    itemUsed = true;
                }
                // LaunchActiveSkill may fail, so it is tried again on each later frame until it
                // returns true.
                if (!skillUsed && mochi.CanLaunchActiveSkill())
                    skillUsed = mochi.LaunchActiveSkill();
                // The skill's cut-in opens.
                cutIn |= Panel<ActiveSkillPanel>() != null;
            }
            output.WriteLine(string.Join("\n----\n", seen));
            Assert.True(mode.IsGameOver && mode.IsVictory, Why());
            // Wave 1 is saved with difficulty 1, that is Hard.
            Assert.Contains(Requests, r => r.Contains("Battle_SetWave {\"difficulty\":1,\"battle_id\":2,\"wave\":1"));
            Assert.Contains(seen, x => x.Contains("\"Squeak! This park is mine!\""));
            Assert.Contains(seen, x => x.Contains("Slogan \"The Big Rat blocks the path!\""));
            Assert.Contains(seen, x => x.Contains("\"I'll be back, pups!\""));
            // The boss's AI squealed when its wave started.
            Assert.Contains("Squeal", seen);
            Assert.True(itemUsed && skillUsed && cutIn);
            // The end report comes after the victory, so it is waited for; it lists the item and
            // the skill used.
            Assert.True(Run(() => Requests.Any(r => r.Contains("Battle_End") && r.Contains("\"use_items\":[30101]") && r.Contains("\"use_skills\":[10002]"))), Why());
        }

        [Fact]
        public void Job6_WinReportsStarsShowsRewardsAndBoxesOffersTheStrangerHelperThenTheStageShowsItsStars()
        {
            // The stranger is created first, so Rex stays the current player. Kiki is not in Rex's
            // friend list, so she is found through the friend search.
            GameServer.Player stranger = NewPlayer("Kiki");
            GameServer.Player me = Veteran("Rex", 101, 2);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonPrevClicked();
            ui.OnButtonDifficultyHardCkicked(true);
            ui.OnButtonMainBattleStageUIClicked(Stage(101));
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 60), Why());
            // A stranger of the friend search lends a pet.
            Panel<PrepareMissionPage>().OnButtonFriendClicked();
            Assert.True(Run(() => Panel<FriendIcon>() != null), Why());
            Assert.Contains("TextName \"Kiki\"", Part("FriendList"));
            Panel<FriendIconListUI>().OnIconClicked(Panel<FriendIcon>());
            Frames(5);
            Assert.Contains("TextFriend \"Kiki\"", Screen);
            GameBattleMode mode = StartBattle(Panel<PrepareMissionPage>());
            Assert.Contains(mode.PlayerFighters, x => x.IsFriend && x.Character.DataID == 11001);
            int coin = me.Coin;
            FightToTheEnd(mode);
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Assert.True(mode.IsVictory);
            Assert.Contains(Requests, r => r.Contains("Battle_End {\"event_id\":101,\"battle_id\":101,\"difficulty\":1,\"win\":1,\"stars\":[1,1,1]"));
            Assert.Equal(new[] { true, true, true }, me.Stars(101, 1).Stars);
            Assert.Contains("CoinText \"120\"", Screen);
            Assert.Contains("Name \"Mochi\"", Part("ExpContainer"));
            Assert.Contains("Count \"60\"", Part("ExpContainer"));
            Assert.Equal(coin + 120 + (me.Coin - coin - 120), me.Coin);
            // The client's coins must match the server's after the win.
            Assert.Equal(ManagerSave.Player.PlayerCoin, me.Coin);

            // One lottery box a star: each opens on its gift.
            Panel<VictoryPage>().OnNextClick();
            DrawingGiftPage boxes = Panel<DrawingGiftPage>();
            // One box for each of the three stars won.
            Assert.Equal(3, boxes.BoxContainer.transform.childCount);
            boxes.OnBoxClick(0);
            Assert.True(Run(() => boxes.OpenBoxList.Count == 1), Why());
            boxes.OnNextClick();
            Assert.NotNull(Panel<RewardPage>());
            output.WriteLine(Screen);
            Panel<RewardPage>().OnNextClick();
            // The stranger who helped may be asked to be a friend.
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            Assert.Contains("TextMessage \"Ask Kiki to be your friend?\"", Screen);
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(AtHome), Why());
            Assert.Contains(Requests, r => r.Contains("Friend/Friend_Ask {\"friend_id\":\"" + stranger.PlayerId + "\"}"));
            Assert.Contains(me.PlayerId, stranger.FriendAsks);
            ui = StageSelect();
            ui.OnButtonPrevClicked();
            ui.OnButtonDifficultyHardCkicked(true);
            Assert.Contains("FinishedStar3", Part("StageEntryPrefab_0"));
            Assert.Equal("3", ui.StarCount.text);
        }

        [Fact]
        public void Job6_ALotteryBoxGivesItsGiftWhenOpenedAndUnopenedBoxesGiveNothing()
        {
            GameServer.Player me = Veteran("Rex", 101);
            FightToTheEnd(StartBattle(Prepare(101)));
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Panel<VictoryPage>().OnNextClick();
            DrawingGiftPage boxes = Panel<DrawingGiftPage>();
            Assert.Equal(boxes.BoxContainer.transform.childCount, me.Lottery.Count);
            // gift[0] and gift[1] name what is held, as Holds takes them; gift[2] is the amount
            // added.
            int[] gift = me.Lottery[0];
            int held = me.Holds(gift[0], gift[1]);
            // Box 1 is opened, yet the gift checked is the first left on the server. Whichever box
            // is opened gets the next gift in that list.
            boxes.OnBoxClick(1);
            Assert.True(Run(() => boxes.OpenBoxList.Count == 1), Why());
            Assert.Contains(Requests, r => r.Contains("Battle/Battle_Lottery"));
            Assert.Equal(held + gift[2], me.Holds(gift[0], gift[1]));
            Assert.Equal(gift[1], boxes.OpenBoxList[0].GiftID);
            boxes.OnNextClick();
            // The gift taken is removed from the server's list when the page moves on.
            Assert.Equal(boxes.BoxContainer.transform.childCount - 1, me.Lottery.Count);
        }

        [Fact]
        public void Job6_AWinWithNoBoxOpenedStillShowsTheDrops()
        {
            Veteran("Rex", 101);
            FightToTheEnd(StartBattle(Prepare(101)));
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Panel<VictoryPage>().OnNextClick();
            Panel<DrawingGiftPage>().OnNextClick();
            Assert.True(Run(() => Panel<RewardPage>() != null), Why());
            Assert.NotEmpty(Panel<RewardPage>().PrizeList);
            // Each drop shows what it is: an item its picture, the coins their kind.
            Assert.Contains("EnumKindBg [Icon_", Part("PrizeContainer"));
            Assert.Contains("EnumTypeText \"coins\"", Part("PrizeContainer"));
            Assert.Contains("EnumTypeIcon [Kind_Coin]", Part("PrizeContainer"));
        }

        [Fact]
        public void Job11_AFriendsSupportItemIsUsedFromTheSupportSlotAndSupportedBackAfterTheVictory()
        {
            GameServer.Player bob = NewPlayer("Bob");
            // Each player keeps its own data path. Saving it right after creating the player lets
            // SignInAgain(path) switch between accounts later.
            string bobPath = DataPath;
            GameServer.Player me = Veteran("Rex", 101);
            string myPath = DataPath;
            me.Friends.Add(bob.PlayerId);
            bob.Friends.Add(me.PlayerId);
            bob.Items[30101] = 1;
            me.Items[30001] = 1;

            // Bob sends Rex a support item from his friend list.
            SignInAgain(bobPath);
            Object.FindObjectOfType<DockPanel>().OnButtonFriendsClicked();
            Assert.True(Run(() => Panel<FriendInfoPanel>() != null), Why());
            Frames(5);
            MainBoardUI board = Panel<FriendInfoPanel>().MainBoardUi;
            board.OnPageButtonClicked(board.PageButtons[(int)FriendInfoPanel.eFriendInfoPage.MyFriend]);
            Assert.True(Run(() => Panel<FriendInfoUI>() != null && Panel<FriendInfoUI>().InfoData != null), Why());
            Panel<FriendInfoUI>().OnButtonDetailClick();
            Frames(5);
            Panel<MyFriendPage>().OnSelectItem();
            Panel<MessageBox>().OnButtonConfirmClicked();
            // The sent item leaves Bob's holdings at once.
            Assert.True(Run(() => !bob.Items.ContainsKey(30101) || bob.Items[30101] == 0), Why());

            // Rex's next battle (no item of his own picked) lands it in the support slot; Rex uses
            // it, and the server takes it from Bob's gift, not from Rex's own three.
            SignInAgain(myPath);
            GameBattleMode mode = StartBattle(Prepare(101));
            SupportItem support = ManagerTempInfo.Temp.NewBattleCache.SupportList.Single(x => x.player_id == bob.PlayerId && x.item_id == 30101);
            UIItemController bar = Panel<UIItemController>();
            Assert.True(Run(() => mode.IsStartFight && bar.ItemInfoList.Count > UIItemController.SupportIdx && bar.ItemInfoList[UIItemController.SupportIdx].DataID == 30101), Why());
            Assert.Contains("CountText \"1\"", Part("ItemUnit (5)"));
            bar.ProcessItemClick(UIItemController.SupportIdx);
            // Using the support item empties its slot and marks it used in the battle cache.
            Assert.True(support.IsUsed && bar.GetItemCount(UIItemController.SupportIdx) == 0);
            int bobMails = bob.Mails.Count;
            FightToTheEnd(mode);
            Assert.True(Run(() => Requests.Any(r => r.Contains("\"use_support\":[30101]"))), Why());
            // Rex's own three items are untouched; the server takes the used one from Bob's gift.
            Assert.Equal(3, me.Items[30101]);
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Panel<VictoryPage>().OnNextClick();
            Panel<DrawingGiftPage>().OnNextClick();
            // The reward page shows only when the battle dropped something.
            Panel<RewardPage>()?.OnNextClick();
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            Assert.Contains("Bob", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<ItemSupportPanel>() != null), Why());
            Panel<ItemSupportPanel>().OnSelectItem(true);
            Panel<MessageBox>().OnButtonConfirmClicked();
            // Supporting back reaches Bob as one new mail.
            Assert.True(Run(() => bob.Mails.Count == bobMails + 1), Why());
            Assert.Equal("Rex sent you a gift.", bob.Mails.Last().Content);
            Assert.True(Run(AtHome), Why());
        }

        [Fact]
        public void Job7_LostBattleRevivesForCrystalsThenRetreatsToTraining()
        {
            GameServer.Player me = Veteran("Rex", 101, 2, 202);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonMainBattleStageUIClicked(Stage(202));
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 60), Why());
            GameBattleMode mode = StartBattle(Panel<PrepareMissionPage>());
            FightToTheEnd(mode);
            Assert.False(mode.IsVictory);
            Assert.True(Run(() => Panel<BattleAgainPanel>() != null), Why());
            // The revive costs 10 of the crystals held. After one revive, the same screen reads
            // 10/90.
            Assert.Contains("CrystalText \"10/100\"", Screen);
            Panel<BattleAgainPanel>().OnButtonReviveClicked();
            Assert.True(Run(() => mode.IsStartFight && !mode.IsGameOver), Why());
            Assert.Equal(GameServer.Player.StartCrystal - 10, me.Crystal);
            Assert.All(mode.PlayerFighters, x => Assert.False(x.IsDead));

            FightToTheEnd(mode);
            Assert.True(Run(() => Panel<BattleAgainPanel>() != null), Why());
            Assert.Contains("CrystalText \"10/90\"", Screen);
            Panel<BattleAgainPanel>().OnButtonEquipClicked();
            Assert.True(Run(() => Panel<BattleLosePanel>() != null), Why());
            // Choosing equipment on the retry panel stores the training type for home to open.
            Assert.Equal(1, PlayerPrefs.GetInt("ShowTraningType"));
            // A loss reports zero stars.
            Assert.Contains(Requests, r => r.Contains("Battle_End {\"event_id\":202,\"battle_id\":202,\"difficulty\":0,\"win\":0,\"stars\":[0,0,0]"));
            Assert.Null(me.Battle);
            Assert.True(Run(AtHome), Why());
            // Home opens the training picked, the equipment's, once.
            Assert.True(Run(() => Panel<EquipReformPanel>() != null), Why());
            // Home deletes the key once it has opened the training, so the training opens only
            // once.
            Assert.False(PlayerPrefs.HasKey("ShowTraningType"));
        }

        [Fact]
        public void Job8_SweepAWonStageClaimTheStarRewardAndBuyBiscuits()
        {
            GameServer.Player me = Veteran("Rex", 101);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonMainBattleStageUIClicked(Stage(101));
            // A won stage starts with three sweeps.
            Assert.Contains("SweepCount \"Sweeps left: 3\"", Screen);
            ui.OnButtonSweepClicked();
            Assert.Contains("Sweep this stage for 5 biscuits?", Screen);
            int coin = me.Coin;
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Assert.Equal(GameServer.Player.BiscuitMax - 5, me.Biscuit);
            // A sweep spends one sweep and the stage's 5 biscuits.
            Assert.Equal(2, me.SweepCount);
            Assert.Equal(coin + 100 + 100, me.Coin);
            Assert.Equal(me.Coin, ManagerSave.Player.PlayerCoin);
            Assert.Contains("SweepCount \"Sweeps left: 2\"", Screen);
            output.WriteLine(Part("RewardPanel"));
            Panel<RewardPanel>().OnButtonConfirmClicked();

            // Three stars in chapter 1 give the first star reward: 5 crystals.
            Assert.True(ui.ButtonGetStarReward.enabled);
            ui.OnButtonGetStarRewardClicked();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Assert.Equal(GameServer.Player.StartCrystal + 5, me.Crystal);
            Assert.Equal(me.Crystal, ManagerSave.Player.PlayerCrystal);
            Assert.True(ManagerSave.Player.IsBattleRewarded(1, eBattleDifficulty.Easy));
            Panel<RewardPanel>().OnButtonConfirmClicked();
            // Taken, it stays taken at the next sign-in.
            SignInAgain();
            ui = StageSelect();
            Assert.True(ManagerSave.Player.IsBattleRewarded(1, eBattleDifficulty.Easy));
            // The reward is read back from the save, so it stays claimed after sign-in.
            Assert.False(ui.ButtonGetStarReward.enabled);

            // The biscuit button opens the shop.
            ui.OnButtionBiscuitClicked();
            Assert.True(Run(() => Panel<ShopPanel>() != null, 60), Why());
        }

        /// <summary>
        /// Stage 2 on Hard (two waves) fought until its first wave is saved, then the program stops
        /// and starts again: sign-in offers the unfinished battle.
        /// </summary>
        MessageBox LeaveMidBattleAndSignInAgain()
        {
            Veteran("Rex", 101, 2);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonPrevClicked();
            ui.OnButtonDifficultyHardCkicked(true);
            ui.OnButtonMainBattleStageUIClicked(Stage(2));
            ui.OnButtonMainBattleStageLaunchClicked();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 60), Why());
            StartBattle(Panel<PrepareMissionPage>());
            // The restart waits for the first saved wave; sign-in only offers a battle the server
            // holds a wave for.
            Assert.True(Run(() => Requests.Any(r => r.Contains("Battle_SetWave"))), Why());

            // Booting again on the same data path stands for the program stopping and starting.
            ManagerSignIn signIn = Boot(DataPath);
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf), Why());
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            Assert.Contains("TextMessage \"A battle was left unfinished. Continue it?\"", Screen);
            return Panel<MessageBox>();
        }

        [Fact]
        public void Job9_ABattleLeftUnfinishedIsResumedFromItsSavedWaveAtSignIn()
        {
            LeaveMidBattleAndSignInAgain().OnButtonConfirmClicked();
            Assert.True(Run(() => Object.FindObjectOfType<GameBattleMode>() is GameBattleMode m && m.IsInitialized, 600), Why());
            GameBattleMode mode = Object.FindObjectOfType<GameBattleMode>();
            // CurWave counts from 0, so the saved second wave shows as 2/2.
            Assert.Equal(1, mode.BattleInfo.CurWave);
            Assert.Contains("WaveText \"2/2\"", Screen);
            FightToTheEnd(mode);
            Assert.True(mode.IsVictory);
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Assert.Contains(Requests, r => r.Contains("Battle_End {\"event_id\":2,\"battle_id\":2,\"difficulty\":1,\"win\":1"));
            Assert.Null(Me.Battle);
        }

        /// <summary>The unfinished battle offered at sign-in is given up.</summary>
        [Fact]
        public void SignIn_AnUnfinishedBattleOfferedAtSignInIsGivenUp()
        {
            LeaveMidBattleAndSignInAgain().OnButtonCancelClicked();
            Assert.True(Run(AtHome), Why());
            // Type 1 tells the server to drop the saved battle, so no later sign-in offers it.
            Assert.Contains(Requests, r => r.Contains("Battle_SetWave {\"type\":1}"));
            Assert.Null(Me.Battle);
            SignInAgain();
            Assert.DoesNotContain("A battle was left unfinished", Screen);
        }

        [Fact]
        public void Job10_PvpAgainstAnotherAccountRaisesTheScoreAndRank()
        {
            GameServer.Player rival = NewPlayer("Rival");
            // The rival's 1010 ranks above Rex's starting 1000, so Rex is 2nd. A win's 20 points
            // lift Rex to 1020 and to 1st.
            rival.PvpScore = 1010;
            // Rex's PvP team: Mochi and Sesame.
            GameServer.Player me = Veteran("Rex");
            me.Characters.Add(new GameServer.OwnedCharacter(11003, System.DateTime.UtcNow));
            // Index 1 is the second team slot; Mochi stays in the first. The sign-in below brings
            // the change to the client.
            me.PvpTeam[1] = 11003;
            SignInAgain();

            Panel<DockPanel>().OnButtonPvpClicked();
            Assert.True(Run(() => Requests.Any(r => r.Contains("pvp/getinfo"))), Why());
            Frames(5);
            output.WriteLine(Part("PvpPreparePanel"));
            Assert.Contains("TextOpponents0 \"Rival Mochi Lv.1\"", Screen);
            Assert.Contains("TextScore \"1000\"", Screen);
            Assert.Contains("TextRank \"2\"", Screen);
            PvpPreparePanel pvp = Panel<PvpPreparePanel>();

            // The PvP team, saved when its editor closes.
            pvp.OnButtonEditTeamClicked();
            Assert.True(Run(() => Panel<CharacterInfoPanel>() != null), Why());
            Panel<CharacterInfoPanel>().Close();
            Assert.True(Run(() => Requests.Any(r => r.Contains("pvp/teamup"))), Why());

            // A new list before the free one is ready costs crystals.
            pvp.OnButtonRefreshOpponentClicked();
            Assert.True(Run(() => Requests.Any(r => r.Contains("pvp/rebattlelist {\"action\":1}"))), Why());
            // Refreshing before the free list is ready costs 10 crystals.
            Assert.Equal(GameServer.Player.StartCrystal - 10, me.Crystal);

            pvp.OnOpponentClicked(0);
            Assert.True(Run(() => Object.FindObjectOfType<GameBattleMode>() is GameBattleMode m && m.IsInitialized, 600), Why());
            GameBattleMode mode = Object.FindObjectOfType<GameBattleMode>();
            Assert.Equal(eBattleType.PVP, mode.BattleType);
            Assert.Equal(11001, mode.EnemyFighters[0].Character.DataID);
            FightToTheEnd(mode);
            Assert.True(mode.IsVictory);
            Assert.True(Run(() => Panel<PvpPreparePanel>() != null && Screen.Contains("TextScore \"1020\""), 2000), Why());
            Assert.Contains(Requests, r => r.Contains("pvp/reportbattle {\"IsVictory\":true}"));
            Assert.Contains("TextRank \"1\"", Screen);
            Assert.Contains("TextOpponents0 \"Rival Mochi Lv.1 \u2713\"", Screen);
            // Each PvP fight uses one ticket.
            Assert.Equal(GameServer.Player.PvpStartTicket - 1, me.Tickets[GameServer.Server.PvpTicketId]);

            Panel<PvpPreparePanel>().OnButtonRankClicked();
            Assert.True(Run(() => Screen.Contains("TextRanks1 \"2. Rival 1010\"")), Why());
            Assert.Contains("TextRanks0 \"1. Rex 1020\"", Screen);
        }

        [Fact]
        public void Mistake_TooFewBiscuitsStopsTheStageWithTheGamesMessageAndSendsNothing()
        {
            GameServer.Player me = Veteran("Rex", 101);
            // Two biscuits are fewer than the 5 an Easy stage costs. The sign-in below brings this
            // to the client.
            me.Biscuit = 2;
            SignInAgain();
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonMainBattleStageUIClicked(Stage(101));
            Assert.Contains("LanuchMainBattleText \"Not enough biscuits.\"", Screen);
            ui.OnButtonMainBattleStageLaunchClicked();
            // A fixed wait is used here because nothing is expected to arrive.
            Frames(30);
            Assert.Contains("TextMessage \"Not enough biscuits.\"", Screen);
            Assert.Null(Panel<BattlePreparePanel>());
            // The stage is stopped in the client, so no battle is begun and no biscuit is taken.
            Assert.DoesNotContain(Requests, r => r.Contains("Battle_NewBegin"));
            Assert.Equal(2, me.Biscuit);
        }
    }
}
