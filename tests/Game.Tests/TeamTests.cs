using System.Linq;
using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A session with what the team, equipment and item tests share.</summary>
    public class TeamSession : Session
    {
        /// <summary>A new team on the home screen with the tutorials skipped (the debug menu's switch).</summary>
        protected GameServer.Player Start(string inName)
        {
            GameServer.Player me = NewPlayer(inName);
            // The tutorials are skipped once the player exists and is on its home screen.
            ZalviMex.DebugTutorialMenu.ByPassAll();
            return me;
        }

        /// <summary>The character screen from the HUD's head button, on the page of that index.</summary>
        protected static CharacterInfoPanel OpenCharacters(ZalviMex.ECharacterInfoPage inPage)
        {
            Panel<InspectPanel>().OnButtonHeadClicked();
            // These frames let the panel open, and the later ones let the chosen page draw before
            // it is used.
            Frames(5);
            CharacterInfoPanel panel = Panel<CharacterInfoPanel>();
            panel.SetDefaultPage((int)inPage);
            Frames(5);
            return panel;
        }

        /// <summary>Presses OK on the open message box.</summary>
        protected static void Confirm()
        {
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
            // Twenty frames let the request started by the OK come back.
            Frames(20);
        }

        protected static CharacterIcon Icon(CharacterListUI inList, int inCharacterId)
        {
            // List.Find gives null when the character is not in the list, and the click then
            // receives null.
            return inList.Icons.Find(x => x.Character.DataID == inCharacterId);
        }

    }

    /// <summary>
    /// The jobs of the team and characters, from the home screen's head button
    /// through CharacterInfoPanel's pages, against the server stand-in.
    /// </summary>
    public class TeamTests : TeamSession
    {
        [Fact]
        public void Job1_EditTheTeamSavesItAndSortsTheList()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.TeamUp);
            BattleTeamPage page = Panel<BattleTeamPage>();
            page.OnSlotClicked(1);
            page.CharacterListUi.OnIconClicked(Icon(page.CharacterListUi, 11002));
            page.OnButtonLeaderClicked(1);
            page.CharacterListUi.SortUi.OnSortButtonClicked();
            Frames(5);
            Assert.Contains("TextMembers1 \"Pepper\"", Screen);
            Assert.Equal(new[] { "Sesame", "Mochi", "Pepper" }, page.CharacterListUi.Container.GetComponentsInChildren<CharacterIcon>().Select(x => x.Character.Name));

            Panel<CharacterInfoPanel>().Close();
            // The team is sent only when the character screen closes. The frames after it let the
            // reply arrive before the server's team is read.
            Assert.True(Run(() => Requests.Any(r => r.StartsWith("[GameServer] revision/teamup"))), Why());
            Frames(20);
            // A team has four slots, with 0 for an empty one. Slot 0 keeps its first member, and
            // slot 1 took 11002.
            Assert.Equal(new[] { 11001, 11002, 0, 0 }, me.Teams[0]);
            // The leader is kept as a slot index, not as a character ID.
            Assert.Equal(1, me.TeamLeaders[0]);
            Assert.Contains("PetInBase_11002", Screen);

            SignInAgain();
            OpenCharacters(ZalviMex.ECharacterInfoPage.TeamUp);
            Assert.Contains("TextMembers1 \"Pepper\"", Screen);
            Assert.Equal(1, Panel<CharacterInfoPanel>().TempTeam.CurrentTeam.Leader);
            // The sort picked earlier survives signing in again.
            Assert.Equal("Sesame", Panel<BattleTeamPage>().CharacterListUi.Container.GetComponentsInChildren<CharacterIcon>()[0].Character.Name);
        }

        [Fact]
        public void Job6_ThePetsOfTheTeamInUseWalkInTheBase()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.TeamUp);
            BattleTeamPage page = Panel<BattleTeamPage>();
            // Team index 2 is shown as "3", counted from one.
            page.OnButtonTeamClicked(2);
            page.OnSlotClicked(0);
            page.CharacterListUi.OnIconClicked(Icon(page.CharacterListUi, 11003));
            Assert.Equal("3", page.TextTeamIndex.text);
            Panel<CharacterInfoPanel>().Close();
            // The team in use changes on the server only once the screen is closed.
            Assert.True(Run(() => me.TeamIndex == 2), Why());
            Frames(20);
            Assert.Contains("PetInBase_11003", Screen);
            // Only the pets of the team in use walk in the base, so the first team's 11001 leaves
            // with the switch.
            Assert.DoesNotContain("PetInBase_11001", Screen);
        }

        [Fact]
        public void Job2_CharacterDetailShowsStatsSkillsAndLeaderSkill()
        {
            Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.Character);
            Panel<CharacterPage>().OnButtonDetailClicked();
            Frames(5);
            CharacterDetailPanel detail = Panel<CharacterDetailPanel>();
            Assert.Equal("Mochi", detail.CharacterInfo.TextName.text);
            Assert.Equal("1/10", detail.CharacterInfo.TextLevelMaxLevel.text);
            Assert.Equal("132", detail.CharacterInfo.TextHp.text);
            Assert.Equal("0/100", detail.CharacterInfo.TextExp.text);
            Assert.Contains("TextName \"Pounce\"", Screen);
            Assert.Equal("The leader cheers the team on.", detail.LeaderUi.SkillText.text);
            // Next moves to the following pet in the list, from Mochi to Pepper.
            detail.OnButtonNextClicked();
            Frames(2);
            Assert.Equal("Pepper", detail.CharacterInfo.TextName.text);
            detail.OnButtonCloseClicked();
            Panel<CharacterInfoPanel>().Close();
            Frames(5);

            // The level preview of a pet on sale (CharacterDetailFrame).
            MainGameBasePanel.Instance.OnButtonStoreClicked();
            Assert.True(Run(() => Panel<ShopPanel>() != null), Why());
            Panel<ShopPanel>().SetDefaultPage((int)ShopPanel.EShopPage.Character);
            Frames(5);
            Panel<ShopPanel>().OnProductIconClicked(Object.FindObjectsOfType<ShopProductIcon>().First(x => x.gameObject.activeInHierarchy && x.Data != null && x.Data.ShopType == EShopType.Character));
            Frames(5);
            CharacterDetailFrame frame = Panel<ShopCharacterPanel>().CharacterDetail;
            Assert.Equal("1/10", frame.TextLevel.text);
            int hp = int.Parse(frame.CharacterInfo.TextHp.text);
            Assert.Equal("The leader cheers the team on.", frame.TextSkillDesc.text);
            frame.OnButtonIncreaseClicked();
            frame.OnButtonIncreaseClicked();
            Assert.Equal("3/10", frame.TextLevel.text);
            // Two steps from level 1 to level 3 add 24 HP, which is 12 per level in this data.
            Assert.Equal(hp + 24, int.Parse(frame.CharacterInfo.TextHp.text));
            Assert.Equal("0/300", frame.CharacterInfo.TextExp.text);
            frame.SkillToggles[0].isOn = true;
            frame.OnToggleValueChanged(true);
            Assert.Equal("Pounce", frame.TextSkillName.text);
        }

        [Fact]
        public void Job3_SetTheSupportCharacter()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.Character);
            CharacterPage page = Panel<CharacterPage>();
            page.CharacterListUi.OnIconClicked(Icon(page.CharacterListUi, 11002));
            Assert.False(page.InfoUi.ImageLeaderOn.gameObject.activeSelf);
            page.InfoUi.OnButtonLeaderClicked();
            Assert.True(Run(() => page.InfoUi.ImageLeaderOn.gameObject.activeSelf), Why());
            Assert.Equal(11002, me.Leader);

            SignInAgain();
            OpenCharacters(ZalviMex.ECharacterInfoPage.Character);
            page = Panel<CharacterPage>();
            page.CharacterListUi.OnIconClicked(Icon(page.CharacterListUi, 11002));
            // The support mark comes back after signing in again, so the server keeps it.
            Assert.True(page.InfoUi.ImageLeaderOn.gameObject.activeSelf);
        }

        [Fact]
        public void Job4_RenameIsFreeFirstThenUsesTheTicket()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.Character);
            // The first rename is free and the second takes the rename ticket. Afterwards neither
            // the server nor the client holds a ticket, and no crystals were spent.
            foreach (string name in new[] { "Mo", "Momo" })
            {
                Panel<CharacterPage>().OnButtonChangeNameClicked();
                Frames(5);
                ChangeNickNamePanel panel = Panel<ChangeNickNamePanel>();
                panel.InputFieldNickName.text = name;
                panel.OnChangeNameClicked();
                Frames(5);
                // This OK answers the rename confirmation. The second one below closes the result
                // message.
                Confirm();
                Assert.True(Run(() => me.Character(11001).CustomName == name), Why());
                Assert.True(Run(() => Screen.Contains("TextNickName \"" + name + "\"")), Why());
                // The ?. covers the moments before the result box opens while Run polls.
                Assert.True(Run(() => CanvasControl.Instance.FindPanel<MessageBox>()?.TextMessage.text == "Your pet is now called " + name + "."), Why());
                Confirm();
                panel.OnButtonCloseClicked();
                Frames(10);
            }
            Assert.Equal(0, me.Holds(GameServer.OwnerKind.Ticket, GameServer.Server.RenameTicket));
            Assert.Equal(0, ManagerSave.Player.GetTicketCount(GameServer.Server.RenameTicket));
            Assert.Equal(GameServer.Player.StartCrystal, me.Crystal);
        }
        [Fact]
        public void Job5_SummonFromFragmentsTrainAndResetForCrystals()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.Fragment);
            CharacterFragmentPage page = Panel<CharacterFragmentPage>();
            page.ListUi.OnIconClicked(page.ListUi.Icons.Find(x => x.FragmentData.character_id == 11004));
            page.OnButtonSummonClicked();
            Frames(5);
            // This OK answers the summon confirmation, and the reward panel comes after the
            // server's reply.
            Confirm();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(10);
            Assert.NotNull(me.Character(11004));
            Assert.Equal("Biscuit Lv.1", page.InfoUi.TextName.text);
            Assert.Equal("10", page.InfoUi.TextMaxLevel.text);

            // The level cap, then the first skill: each takes five fragments.
            foreach (CharacterFragmentUpgradeUI upgrade in new[] { page.InfoUi.Upgrades[0], page.InfoUi.Upgrades[1] })
            {
                page.InfoUi.OnUpgradeUiClicked(upgrade);
                page.OnButtonTrainingClicked();
                Frames(5);
                Confirm();
                Assert.True(Run(() => Panel<TrainingShowPanel>() != null), Why());
                // Only the level-cap upgrade has a before and after to check: 10 to 15.
                if (upgrade.Action == eCharacterTrainingAction.TRAINING_MAXLEVEL)
                    Assert.Equal(new[] { "10", "15" }, new[] { Panel<TrainingShowPanel>().TextBefore.text, Panel<TrainingShowPanel>().TextAfter.text });
                Panel<TrainingShowPanel>().OnButtonCloseClicked();
                Frames(20);
            }
            Assert.Equal("15", page.InfoUi.TextMaxLevel.text);
            Assert.Equal("Lv.2", page.InfoUi.FocusSkillIcon.TextSkillLevel.text);
            // Each upgrade took five fragments, which leaves none.
            Assert.Equal(0, me.Holds(GameServer.OwnerKind.CharacterFragment, 11004));

            page.OnButtonResetClicked();
            Frames(5);
            Confirm();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(20);
            Assert.Equal("Lv.1", page.InfoUi.FocusSkillIcon.TextSkillLevel.text);
            // The reset gives back the five fragments the skill took.
            Assert.Equal("5", page.ListUi.GetIcon(11004).TextCount.text);
            // The reset costs 20 crystals, and the client's count must match the server's.
            Assert.Equal(GameServer.Player.StartCrystal - 20, ManagerSave.Player.PlayerCrystal);
            Assert.Equal(GameServer.Player.StartCrystal - 20, me.Crystal);
        }
    }
}
