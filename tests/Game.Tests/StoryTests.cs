using System.Linq;
using UGui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>
    /// The story map as the player reaches it: a team on the home screen (tutorials skipped with
    /// the debug menu's switch), the world map, a map entered, its NPCs tapped and talked through.
    /// </summary>
    public class StorySession : Session
    {
        /// <summary>A new team on the home screen, the tutorials skipped.</summary>
        protected GameServer.Player Start(string inName)
        {
            // The event groups that the world map reads from the map prefabs are kept for the whole run.
            EventGroupCache.CacheDatas.Clear();
            GameServer.Player me = NewPlayer(inName);
            DebugTutorialMenu.ByPassAll();
            return me;
        }

        /// <summary>The world map from the home screen's Adventure button.</summary>
        protected static MapPanel OpenMap()
        {
            Panel<MainGameBasePanel>().OnButtonAdentureClicked();
            // These frames let the map icons settle before callers read them.
            Assert.True(Run(() => Panel<MapPanel>() != null, 300));
            Frames(5);
            return Panel<MapPanel>();
        }

        /// <summary>
        /// First throws when no icon has this id, so a wrong id fails the test here.
        /// </summary>
        protected static MapObject MapIcon(string inId)
        {
            return Panel<MapPanel>().MapObjects.First(x => x.Id == inId);
        }

        /// <summary>Enters the map inId from the world map; true once its event objects stand and the map's title has gone.</summary>
        protected bool EnterMap(string inId)
        {
            Panel<MapPanel>().OnMapObjectClicked(MapIcon(inId));
            return OnMap(inId);
        }

        /// <summary>True once the map inId's event objects stand and its heads-up display has started.</summary>
        protected static bool OnMap(string inId)
        {
            // A map counts as entered only if all of these hold: the active scene is tsMainEvent,
            // the event manager names this map, the event panel is up, and no event object is
            // still acting.
            bool on = Run(() => SceneManager.GetActiveScene().name == "tsMainEvent" && EventManager.Manager != null
                && EventManager.Manager._SceneryName == inId && Panel<EventPanel>() != null && !EventManager.Manager.CheckHasEventObjectActioning(), 1500);
            Frames(2);
            return on;
        }

        protected static EventObj Npc(string inName)
        {
            // Returns null for an NPC that is absent or inactive. Tests use this to check that an
            // NPC is gone, and calling EventAction on the result then throws.
            return Object.FindObjectsOfType<EventObj>().FirstOrDefault(x => x.name == inName && x.gameObject.activeInHierarchy);
        }

        /// <summary>Taps through the talk on screen (main or bubble talk) until it has closed.</summary>
        protected static void TalkThrough()
        {
            // This allows at most 60 taps, 30 frames apart. A longer talk fails the null check
            // below. When a bubble talk is up it is tapped before the main one.
            for (int i = 0; i < 60 && Panel<TalkPanel>() != null; i++)
            {
                if (Panel<TalkBubbleUI>() != null)
                    Panel<TalkBubbleUI>().OnNextClick();
                else
                    Panel<TalkNormalUI>().OnClickNext();
                Frames(30);
            }
            Assert.Null(Panel<TalkPanel>());
        }

        /// <summary>Taps the NPC and talks through its opening talk.</summary>
        protected static void Talk(string inNpc)
        {
            Npc(inNpc).EventAction();
            Assert.True(Run(() => Panel<TalkPanel>() != null, 60));
            TalkThrough();
            Frames(20);
        }

        /// <summary>Closes the reveal of a new pet (its arrival, then its detail) when one is open.</summary>
        protected static void ClosePetReveal()
        {
            // The arrival closes only once its close button shows. Until then nothing is pressed,
            // so callers call this repeatedly inside a wait.
            if (Panel<PetIsComing>() != null && Panel<PetIsComing>().ButtonClose.gameObject.activeSelf)
                Panel<PetIsComing>().OnClickContinue();
            else if (Panel<CharacterDetailPanel>() != null)
                Panel<CharacterDetailPanel>().OnButtonCloseClicked();
        }

        /// <summary>Waits for the reward panel's confirm button (closing the reveal of a pet in it) and presses it.</summary>
        protected static void TakeReward()
        {
            // The reveal is closed inside the wait condition, so a pet shown over the reward panel
            // cannot block its confirm button.
            Assert.True(Run(() => { ClosePetReveal(); return Panel<RewardPanel>() != null && Panel<RewardPanel>().ButtonConfirm.gameObject.activeSelf; }, 600));
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(20);
        }

        /// <summary>Starts the battle of the prepare page, accepting the game's warnings, until its first wave is under way.</summary>
        protected GameBattleMode StartBattle(PrepareMissionPage inPage)
        {
            inPage.OnButtonStartClicked();
            Frames(5);
            // Several warnings can come in a row. Each is confirmed until none is left.
            while (Panel<MessageBox>() != null)
            {
                Panel<MessageBox>().OnButtonConfirmClicked();
                Frames(5);
            }
            // The pattern match covers the frames before any GameBattleMode exists.
            Assert.True(Run(() => Object.FindObjectOfType<GameBattleMode>() is GameBattleMode mode && mode.IsInitialized, 600), Why());
            return Object.FindObjectOfType<GameBattleMode>();
        }

        /// <summary>Steps frames until the battle is over, going on through its talks and boss intro.</summary>
        protected static void FightToTheEnd(GameBattleMode inMode)
        {
            // This is capped at 3000 frames. Talks are tapped on, and the boss intro is continued
            // only once its button can be pressed.
            for (int i = 0; i < 3000 && !inMode.IsGameOver; i++)
            {
                Frames(1);
                if (Panel<TalkPanel>() != null)
                    Panel<TalkPanel>().NormalUI.OnClickNext();
                if (Panel<BossIsComing>() != null && Panel<BossIsComing>().ContinueButton.interactable)
                    Panel<BossIsComing>().OnClickContinue();
            }
            Assert.True(inMode.IsGameOver);
        }

        /// <summary>Taps the NPC of a story battle, wins it and goes through the victory pages back to its map, until its end talk shows.</summary>
        protected void WinBattle(string inNpc)
        {
            Npc(inNpc).EventAction();
            Assert.True(Run(() => Panel<PrepareMissionPage>() != null, 120), Why());
            GameBattleMode mode = StartBattle(Panel<PrepareMissionPage>());
            FightToTheEnd(mode);
            Assert.True(mode.IsVictory, Why());
            Assert.True(Run(() => Panel<VictoryPage>() != null), Why());
            Panel<VictoryPage>().OnNextClick();
            // The first box is opened, and the frames give it time before the page moves on.
            Panel<DrawingGiftPage>().OnBoxClick(0);
            Frames(30);
            Panel<DrawingGiftPage>().OnNextClick();
            Panel<RewardPage>().OnNextClick();
            // The end talk can take up to 1500 steps to show after the victory pages.
            Assert.True(Run(() => Panel<TalkPanel>() != null, 1500), Why());
        }

        /// <summary>The story's flags as the server keeps them, then signed in again to the home screen (the save carries them).</summary>
        protected void SetStory(int inMissionStep, int inBoneToys)
        {
            GameServer.Player me = Me;
            // Events 1003 and 1004 count as done, and mission 5001 is set to the step asked for.
            me.EventsDone.AddRange(new[] { 1003, 1004 });
            me.TakeMission(5001).Step = inMissionStep;
            // The item is removed first, so a count of 0 leaves no entry rather than an entry
            // holding 0.
            me.Items.Remove(30001);
            if (inBoneToys > 0)
                me.Items[30001] = inBoneToys;
            // Signing in again reloads the save, so the client sees these server flags.
            SignInAgain();
        }

    }

    /// <summary>
    /// The story map's jobs, driven through the map's own handlers against the server
    /// stand-in: the world map, entering a map, the NPCs' talks and events, missions, moving,
    /// event locks and notices.
    /// </summary>
    public class StoryTests : StorySession
    {
        [Fact]
        public void Job1_WorldMapShowsOpenAndLockedAreasThenAnnouncesThePlayground()
        {
            Start("Momo");
            OpenMap();
            Assert.Contains("TextObject \"Town\"", Screen);
            Assert.True(MapIcon("20001").Active);
            Assert.True(MapIcon("20006").Active);
            Assert.False(MapIcon("20002").Active);
            // The school holds the next battle of the main story; the street a mission.
            Assert.True(UGui.UIHelper.GetActive(MapIcon("20006").Hint));
            Assert.True(UGui.UIHelper.GetActive(MapIcon("20001").Hint));
            Assert.False(UGui.UIHelper.GetActive(MapIcon("20002").Hint));

            // The mission is ready to report, so talking to the florist completes it and opens the
            // next map.
            SetStory(GameServer.MissionFlag.Ready, 0);
            OpenMap();
            Assert.True(EnterMap("20001"));
            Talk("Florist");
            Assert.True(Run(() => Panel<QuestResultPanel>() != null, 300), Why());
            Assert.True(Run(() => { ClosePetReveal(); return Panel<PetIsComing>() == null && Panel<CharacterDetailPanel>() == null; }, 300));
            Panel<QuestResultPanel>().OnButtonCloseClicked();
            TakeReward();
            Assert.True(Run(() => Panel<MapOpenResultPanel>() != null, 300), Why());
            Assert.Contains("Playground", Panel<MapOpenResultPanel>().MapOpenInfoText.text);
            // The opened map is recorded in PlayerPrefs under "MapOpen".
            Assert.Contains("1006", PlayerPrefs.GetString("MapOpen"));

            Panel<EventPanel>().OnOpenMapButtonClicked();
            Assert.True(Run(() => Panel<MapPanel>() != null, 300));
            Frames(5);
            Assert.True(MapIcon("20002").Active);
        }

        [Fact]
        public void Job2_EnteringAMapPlacesItsNpcsExplorePointsAndWalkingCharacters()
        {
            GameServer.Player me = Start("Momo");
            OpenMap();
            Assert.True(EnterMap("20001"), Why());
            Assert.Contains(Requests, r => r.Contains("SyncMapInfo/Info_SyncEnterMap {\"id\":\"20001\"}"));
            string screen = Screen;
            foreach (string npc in new[] { "Mochi", "Teacher", "Postman", "Florist", "HouseDoor", "SchoolGate" })
                Assert.Contains("\n  " + npc + "\n", screen);
            Assert.Null(Npc("Basket"));
            // A map places exactly as many explore points as the per-map lottery chances.
            Assert.Equal(GameServer.Player.LotteryChancePerMap, Object.FindObjectsOfType<EventObj>().Count(x => x.name.StartsWith("ExpoleEventObject")));
            Assert.Equal("Main Street", ManagerUI.GameUI.ChapterTitlePanel.TextMap.text);
            Assert.Equal("20001", me.DefaultMap);

            Transform velnefen = GameObject.Find("EventCharacter").transform;
            // A drag of 6 makes the character walk to x = 6 and stand idle there after 70 frames.
            // The position is checked to 2 decimal places.
            EventScrollController.Controller.OnDrag(6f);
            Frames(10);
            Assert.True(velnefen.GetComponent<EventCharacter>().IsWalking);
            Frames(60);
            Assert.Equal(6f, velnefen.position.x, 2);
            Assert.Equal("Idle", velnefen.GetComponent<SkeletonAnimation>().AnimationName);
        }

        [Fact]
        public void Job3_TalksAndTheStoryChainGiftMissionStepsAndReport()
        {
            GameServer.Player me = Start("Momo");
            OpenMap();
            Assert.True(EnterMap("20001"), Why());

            // A bubble talk and a main talk finish at once, with no request.
            Npc("Teacher").EventAction();
            Assert.True(Run(() => Panel<TalkBubbleUI>() != null, 60));
            Assert.Contains("TextBubble \"Tap the people you meet to talk with them.\"", Screen);
            TalkThrough();
            Npc("Mochi").EventAction();
            Assert.True(Run(() => Screen.Contains("TextTalk \"Welcome to Main Street, Momo!\""), 300), Why());
            TalkThrough();
            Assert.DoesNotContain(Requests, r => r.Contains("Event_Trigger"));

            // The gift: two Bone Toys.
            Talk("Postman");
            Assert.True(Run(() => Panel<RewardPanel>() != null, 120));
            Assert.Contains("TextName \"Bone Toy\"", Screen);
            TakeReward();
            // The postman's gift adds two of item 30001 on the server.
            Assert.Equal(2, me.Holds(GameServer.OwnerKind.Item, 30001));

            // The florist's mission, the basket's steps, the report.
            Talk("Florist");
            Assert.True(Run(() => Panel<MessageBox>() != null, 120));
            Assert.Contains("Bone Toys for the Florist", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            Frames(30);
            Assert.Equal(GameServer.MissionFlag.Taken, me.Missions[5001].Step);
            // Each basket step uses one Bone Toy. After two steps none are left, the basket is
            // gone and the mission is ready to report.
            for (int step = 1; step <= 2; step++)
            {
                Talk("Basket");
                Assert.True(Run(() => Panel<QuestResultPanel>() != null, 120));
                Assert.Equal(": " + step + "/2", Panel<QuestResultPanel>().TextInfo.text);
                Panel<QuestResultPanel>().OnButtonCloseClicked();
                TakeReward();
                Frames(20);
            }
            Assert.Equal(0, me.Holds(GameServer.OwnerKind.Item, 30001));
            Assert.Null(Npc("Basket"));
            Assert.Equal(GameServer.MissionFlag.Ready, me.Missions[5001].Step);

            Talk("Florist");
            Assert.True(Run(() => Panel<QuestResultPanel>() != null, 300), Why());
            // Reporting gives the pet Biscuit, character 11004, and completes event 1006.
            Assert.Equal("Biscuit", Panel<PetIsComing>().TextName.text);
            Assert.Contains("TextTitle \"The Florist's Thanks\"", Screen);
            Assert.NotNull(me.Character(11004));
            Assert.Equal(GameServer.MissionFlag.Done, me.Missions[5001].Step);
            Assert.Contains(1006, me.EventsDone);
        }

        [Fact]
        public void Job3_TheFloristsRequestWithItsMissionTakenAlreadyCanBeAskedAgain()
        {
            GameServer.Player me = Start("Momo");
            me.EventsDone.Add(1003);
            me.TakeMission(5001);
            SignInAgain();
            OpenMap();
            Assert.True(EnterMap("20001"), Why());

            // Asking twice must never leave an event object stuck acting.
            for (int i = 0; i < 2; i++)
            {
                Talk("Florist");
                Frames(30);
                Assert.False(EventManager.Manager.CheckHasEventObjectActioning());
            }
        }

        [Fact]
        public void Job3_RecipeLotteryAndBattleEvents()
        {
            GameServer.Player me = Start("Momo");
            me.EventsDone.Add(1006);
            SignInAgain();
            // Called again after signing in again, since Start's call came before it.
            DebugTutorialMenu.ByPassAll();
            OpenMap();
            Assert.True(EnterMap("20001"), Why());

            Talk("Gardener");
            Assert.True(Run(() => Panel<MessageBox>() != null, 120));
            Assert.Contains("Herb Candy", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(me.MixTables.ContainsKey(1));
            Assert.True(ManagerSave.Flags.IsMixExist(1));

            int coin = me.Coin;
            EventObj explore = Object.FindObjectsOfType<EventObj>().First(x => x.name.StartsWith("ExpoleEventObject"));
            // An explore point gives 100 coin, uses one of the map's lotteries and hides itself.
            // The panel then counts "1 / 3".
            explore.EventAction();
            Assert.True(Run(() => Panel<RewardPanel>() != null, 120), Why());
            Assert.Equal(coin + 100, me.Coin);
            Assert.Equal(1, me.LotteriesUsed(20001));
            Assert.False(explore.gameObject.activeSelf);
            TakeReward();
            Assert.Contains("ExpoleEventText \"1 / 3\"", Screen);

            Panel<EventPanel>().OnOpenMapButtonClicked();
            Assert.True(Run(() => Panel<MapPanel>() != null, 300));
            Assert.True(EnterMap("20006"), Why());
            Npc("Crow").EventAction();
            Assert.True(Run(() => Panel<BattlePreparePanel>() != null, 120), Why());
            // The crow's battle is cached with event ID 2.
            Assert.Equal(2, ManagerTempInfo.Temp.NewBattleCache.EventID);
        }

        [Fact]
        public void Job4_MissionTrackerOffScreenHintAndFlagsOfTheSave()
        {
            Start("Momo");
            SetStory(GameServer.MissionFlag.Taken, 1);
            // After signing in again, the client save carries the mission step and the done event.
            Assert.Equal(GameServer.MissionFlag.Taken, ManagerSave.Flags.MissionFlags.Single(x => x.ID == 5001).Step);
            Assert.True(ManagerSave.Flags.ChcekEvent(1003));
            OpenMap();
            Assert.True(EnterMap("20001"), Why());

            Panel<EventPanel>().OnOpenMissionTrackerButtonClicked();
            GeneralQuestTackerInfo row = Panel<GeneralQuestTackerInfo>();
            Assert.Equal("Bone Toys for the Florist", row.QuestTitle.text);
            // One Bone Toy is held, yet progress reads 0 / 2, because it counts basket steps.
            Assert.Equal("0 / 2", row.ProcessStepText.text);
            Assert.Contains("TrackerButtonEnumText \"Go\"", Screen);
            Panel<GameQuestHintPanel>().OnTrackerClicked(row);
            Frames(5);
            // Pressing a tracker row closes the hint panel.
            Assert.Null(Panel<GameQuestHintPanel>());

            // On the school map, the battle NPC far left of the screen has its hint at the left edge; the hint rolls the map there.
            Panel<EventPanel>().OnOpenMapButtonClicked();
            Assert.True(Run(() => Panel<MapPanel>() != null, 300));
            Assert.True(EnterMap("20006"), Why());
            Assert.True(Run(() => Panel<EventPanel>().LeftHintContainer.GetComponentsInChildren<GeneralEventHintInfo>().Length > 0, 30));
            GeneralEventHintInfo hint = Panel<EventPanel>().LeftHintContainer.GetComponentsInChildren<GeneralEventHintInfo>()[0];
            // The hint keeps the NPC's x position, and following it brings the camera to within 1
            // unit of that position.
            Assert.Equal(Npc("ParkGate").transform.position.x, hint.EventObjectPos.x);
            Panel<EventPanel>().OnGotoEventHint(hint);
            Frames(30);
            Assert.Equal(Npc("ParkGate").transform.position.x, Camera.main.transform.position.x, 1);
            Assert.NotNull(Panel<NavigationPanel>());
        }

        [Fact]
        public void Job5_TeleportInAndOutSevenTimesThenToTheSchoolTheMainStoryAndHome()
        {
            Start("Momo");
            OpenMap();
            Assert.True(EnterMap("20001"), Why());
            Transform velnefen = GameObject.Find("EventCharacter").transform;
            EventTeleport door = Object.FindObjectsOfType<EventTeleport>().First(x => x.name == "HouseDoor");
            // Each round must hold all of these: the teleport pref is set while inside, the camera
            // is on the door's target, the pref is cleared on exit, and the character is back at
            // the door with dragging allowed. After Threshold rounds the character's skeleton
            // switches to FatVelnefenPath.
            for (int i = 0; i < FatVelnefenProgram.Threshold; i++)
            {
                door.OnClick();
                Assert.True(Run(() => Panel<EventTeleportPanel>() != null, 120), Why());
                Assert.True(PlayerPrefs.HasKey(TeleportSingleton.TeleportPref));
                Assert.Equal(door.TeleportTraget.position.x, Camera.main.transform.position.x, 1);
                Assert.Equal("Main Street", Panel<EventTeleportPanel>().ExitText.text);
                Panel<EventTeleportPanel>().OnExitClick();
                Assert.True(Run(() => Mathf.Abs(velnefen.position.x - door.transform.position.x) < 0.1f && EventScrollController.Controller.CanDrag, 120), Why());
                Assert.False(PlayerPrefs.HasKey(TeleportSingleton.TeleportPref));
            }
            Assert.Equal(FatVelnefenProgram.FatVelnefenPath, velnefen.GetComponent<SkeletonAnimation>().skeletonDataAsset.name);

            Object.FindObjectsOfType<EventTeleport>().First(x => x.name == "SchoolGate").OnClick();
            Assert.Equal("Walk on to the school?", Panel<EventTeleportPanel>().ExitText.text);
            Panel<EventTeleportPanel>().OnExitClick();
            Assert.True(OnMap("20006"), Why());
            Assert.NotNull(Npc("Crow"));

            // To the main story: the map of its next battle, where the player is already.
            Panel<EventPanel>().OnGotoMainStoryButtonClicked();
            // Going to the main story from its own map only shows this message.
            Assert.Equal("You are on the map of the main story already.", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();

            Panel<EventPanel>().OnReturnToBaseButtonClicked();
            // Returning home asks for confirmation first.
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(AtHome, 1500), Why());
        }

        [Fact]
        public void Job6_EventLockOpensAfterItsBattleWithItsEndTalkBookAndTheSystemNoticeOnce()
        {
            Start("Momo");
            EventLockerUI locker = MainGameBasePanel.Instance.MixItemLocker;
            // The lock holds until First Walk is won. Tapping it offers the main story, and
            // cancelling opens no mixing panel.
            Assert.True(locker.Locked);
            Assert.True(locker.ImageLocker.gameObject.activeSelf);
            locker.OnClicked();
            Assert.Equal("Finish the story \"First Walk\" first. Go to the main story now?", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonCancelClicked();
            Assert.Null(Panel<MixItemPanel>());

            // First Walk won on the school map: back there, its end talk, its book, then the notice of the system it opens.
            OpenMap();
            Assert.True(EnterMap("20006"), Why());
            WinBattle("Crow");
            Assert.True(Run(() => Screen.Contains("TextTalk \"The crows flew off! The path to the river is open.\""), 300), Why());
            TalkThrough();
            Assert.True(Run(() => Panel<BookPanel>() != null, 300), Why());
            Assert.Equal("First Walk", Panel<BookPanel>().TextTitle.text);
            Panel<BookPanel>().OnButtonCloseClicked();
            Frames(5);
            Assert.Equal("Mixing is open now!", Panel<SystemOpenHintPanel>().SystemOpenInfoText.text);
            Panel<SystemOpenHintPanel>().OnButtonCloseClicked();
            // The notice is recorded in PlayerPrefs under "SystemOpen", so it shows only once.
            Assert.Contains("\"2\"", PlayerPrefs.GetString("SystemOpen"));
            Assert.Null(Npc("Crow"));
            Assert.NotNull(Npc("RiverBank"));

            // Once: the map entered again shows its name only.
            Panel<EventPanel>().OnOpenMapButtonClicked();
            Assert.True(Run(() => Panel<MapPanel>() != null, 300));
            Assert.True(EnterMap("20006"), Why());
            // On a second entry, none of the end talk, book or notice comes back.
            Assert.True(Panel<TalkPanel>() == null && Panel<BookPanel>() == null && Panel<SystemOpenHintPanel>() == null);

            Panel<EventPanel>().OnReturnToBaseButtonClicked();
            Panel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(AtHome, 1500), Why());
            locker = MainGameBasePanel.Instance.MixItemLocker;
            Assert.False(locker.Locked);
            Assert.False(locker.ImageLocker.gameObject.activeSelf);
            // FirstTime holds until the first tap, which stores 1 under FirstTimeKey.
            Assert.True(locker.FirstTime);
            locker.OnClicked();
            Assert.NotNull(Panel<MixItemPanel>());
            Assert.False(locker.FirstTime);
            Assert.Equal(1, PlayerPrefs.GetInt(locker.FirstTimeKey));
        }

        [Fact]
        public void Mistake_ReportingWithoutTheBoneToysOnlyPlaysTheReminder()
        {
            GameServer.Player me = Start("Momo");
            // The mission is taken with no Bone Toys, so no basket stands.
            SetStory(GameServer.MissionFlag.Taken, 0);
            OpenMap();
            Assert.True(EnterMap("20001"), Why());
            Assert.Null(Npc("Basket"));

            Npc("Florist").EventAction();
            Assert.True(Run(() => Screen.Contains("Bring some first.\""), 300), Why());
            TalkThrough();
            Frames(30);
            // The reminder sends no trigger request, leaves the step unchanged and does not
            // complete event 1006.
            Assert.DoesNotContain(Requests, r => r.Contains("Event_Trigger"));
            Assert.Equal(GameServer.MissionFlag.Taken, me.Missions[5001].Step);
            Assert.DoesNotContain(1006, me.EventsDone);
            Assert.Null(Panel<QuestResultPanel>());
        }
    }
}
