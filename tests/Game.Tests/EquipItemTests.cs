using System.Linq;
using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of equipment, items and mixing and the reinforce the player
    /// cannot pay for, against the server stand-in.
    /// </summary>
    public class EquipItemTests : TeamSession
    {
        /// <summary>
        /// Returns null when no icon holds that equipment ID; the evolve test relies on this to
        /// check that 20003 is gone.
        /// </summary>
        static GeneralIcon EquipIcon(System.Collections.Generic.List<GeneralIcon> inIcons, int inEquipId)
        {
            return inIcons.Find(x => x.EquipData.DataID == inEquipId);
        }

        /// <summary>
        /// The five frames let the reform panel open before it is looked up and the equipment is
        /// focused.
        /// </summary>
        static EquipReformPanel OpenReform(int inEquipId)
        {
            MainGameBasePanel.Instance.OnButtonEquipReformClicked();
            Frames(5);
            EquipReformPanel reform = Panel<EquipReformPanel>();
            reform.OnIconClicked(EquipIcon(reform.Icons, inEquipId));
            return reform;
        }

        [Fact]
        public void Job7_EquipAndUnequipAPetFromTheTeamPage()
        {
            GameServer.Player me = Start("Momo");
            OpenCharacters(ZalviMex.ECharacterInfoPage.TeamUp);
            // The first pass equips and the second removes the same piece, so the unequip starts
            // from the state the first pass left.
            foreach (bool on in new[] { true, false })
            {
                Panel<BattleTeamPage>().OnButtonEquipClicked(0);
                Frames(5);
                EquipmentPanel panel = Panel<EquipmentPanel>();
                if (on)
                    panel.OnIconClicked(EquipIcon(panel.Icons, 20002));
                else
                    panel.OnButtonRemoveClicked();
                // The HP preview changes before confirming: 152 with the equipment, 132 without, a
                // difference of 20.
                Assert.Equal(on ? "152" : "132", panel.CharacterInfoUi.TextHp.text);
                panel.OnButtonConfirmClicked();
                Assert.True(Run(() => Panel<EquipmentPanel>() == null), Why());
                Frames(5);
                // Server side, the start character 11001 holds equipment only after the equip
                // pass.
                Assert.Equal(on, me.Character(11001).Equip.Length > 0);
                Assert.Equal(on, Panel<BattleTeamPage>().Slots[0].TextEquipLevel.gameObject.activeSelf);
            }
            Assert.Contains(Requests, r => r.Contains("Revision/Revision_Equip"));
            Assert.Contains(Requests, r => r.Contains("Revision/Revision_UnEquip"));
        }

        [Fact]
        public void Job8_ReinforceFeedsSpareEquipmentForItsCoinCost()
        {
            GameServer.Player me = Start("Momo");
            OpenReform(20002).OnButtonReinforceClicked();
            Frames(5);
            EquipReinforcePanel panel = Panel<EquipReinforcePanel>();
            // ToList fixes the matching icons before any click selects one.
            foreach (GeneralIcon icon in panel.GeneralIconListUi.Icons.Where(x => x.EquipData.DataID == 20002).ToList())
                panel.OnIconClicked(icon);
            // Feeding every spare 20002 costs 200 coin and gives 120 material exp.
            Assert.Equal("200", panel.TextCoinCost.text);
            Assert.Equal("120", panel.TextMaterialExp.text);
            panel.OnButtonConfirmClicked();
            Assert.True(Run(() => panel.Equip.Level == 2), Why());
            // The bar texts are read 150 frames later, not as soon as the level changes.
            Frames(150);
            Assert.Equal("2", panel.ExpBar.TextLevel.text);
            // 120 exp takes level 1 to 2, using 50, which leaves 70 of the next 100.
            Assert.Equal("70/100", panel.ExpBar.TextExpMaxExp.text);
            // 4,800 is the start coin of 5,000 less the 200 cost, shown with a thousands
            // separator.
            Assert.Equal("4,800", panel.TextCoin.text);
            Assert.Equal(GameServer.Player.StartCoin - 200, me.Coin);
            // The fed pieces leave the server's list, so 5 equipments become 3.
            Assert.Equal(3, me.Equips.Count);
        }

        [Fact]
        public void Mistake_AReinforceThePlayerCannotPayForIsStoppedAndNothingChanges()
        {
            GameServer.Player me = Start("Momo");
            // 150 is below the 200 the reinforce costs. Signing in again loads the new coin into
            // the client, and the tutorial is bypassed again after that sign-in.
            me.Coin = 150;
            SignInAgain();
            ZalviMex.DebugTutorialMenu.ByPassAll();
            OpenReform(20002).OnButtonReinforceClicked();
            Frames(5);
            EquipReinforcePanel panel = Panel<EquipReinforcePanel>();
            foreach (GeneralIcon icon in panel.GeneralIconListUi.Icons.Where(x => x.EquipData.DataID == 20002).ToList())
                panel.OnIconClicked(icon);
            panel.OnButtonConfirmClicked();
            Frames(20);
            Assert.Equal("Not enough coins. Visit the shop?", CanvasControl.Instance.FindPanel<MessageBox>().TextMessage.text);
            // The client stops the reinforce before any request. Coin stays 150, all five
            // equipments stay, and the level stays 1.
            Assert.DoesNotContain(Requests, r => r.Contains("Item_Reinforce"));
            Assert.Equal(150, me.Coin);
            Assert.Equal(5, me.Equips.Count);
            Assert.Equal(1, panel.Equip.Level);
        }

        [Fact]
        public void Job9_EvolveAMaxLevelEquipmentWithItsFormula()
        {
            GameServer.Player me = Start("Momo");
            EquipReformPanel reform = OpenReform(20003);
            reform.OnButtonEvolutionsClicked();
            Frames(5);
            EquipEvolutionsPanel panel = Panel<EquipEvolutionsPanel>();
            // Evolving 20003 costs 300 coin and calls for Silver Thread as its material.
            Assert.Equal("300", panel.TextCoinCost.text);
            Assert.Contains("TextName \"Silver Thread\"", Screen);
            panel.OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<EquipEvolutionsPanel>() == null), Why());
            Frames(150);
            Assert.Equal("Silver Bell", reform.EquipInfo.TextName.text);
            // Evolution replaces 20003 with 20004 in the list and uses up material 40002.
            Assert.NotNull(EquipIcon(reform.Icons, 20004));
            Assert.Null(EquipIcon(reform.Icons, 20003));
            Assert.Equal(0, me.Holds(GameServer.OwnerKind.Material, 40002));
            Assert.Equal(GameServer.Player.StartCoin - 300, me.Coin);
        }

        [Fact]
        public void Job9_TheReformPanelOfAPlayerWithNoEquipmentOffersNoReinforceOrEvolve()
        {
            // The equipment is cleared on the server, so the client sees the empty list only after
            // the next sign-in.
            Start("Momo").Equips.Clear();
            SignInAgain();
            ZalviMex.DebugTutorialMenu.ByPassAll();
            MainGameBasePanel.Instance.OnButtonEquipReformClicked();
            Frames(5);
            EquipReformPanel reform = Panel<EquipReformPanel>();
            // With nothing to focus, both actions are disabled and the quality info is hidden.
            Assert.False(reform.ButtonReinforce.interactable);
            Assert.False(reform.ButtonEvolutions.interactable);
            Assert.False(reform.QualityValueInfo.activeSelf);
        }

        [Fact]
        public void Job10_SellEquipmentFromTheBackpackForCoin()
        {
            GameServer.Player me = Start("Momo");
            Panel<DockPanel>().OnButtonBackpackClicked();
            Frames(5);
            BackpackPanel backpack = Panel<BackpackPanel>();
            backpack.OnEquipIconClicked(EquipIcon(backpack.EquipListUi.Icons, 20001));
            backpack.OnEquipIconClicked(EquipIcon(backpack.EquipListUi.Icons, 20003));
            // Both selected pieces, 20001 and 20003, go in one sale.
            backpack.OnButtonSellClicked();
            Frames(5);
            Confirm();
            Assert.True(Run(() => me.Equips.Count == 3), Why());
            Frames(20);
            Assert.Equal(GameServer.Player.StartCoin + 300, me.Coin);
            // 5,300 is the start coin of 5,000 plus the 300 the two pieces fetch.
            Assert.Contains("\"5,300\"", Screen);
            Assert.Equal(3, backpack.EquipListUi.Icons.Count);
        }

        [Fact]
        public void Job11_LearnRecipesLevelAMixTableAndKeepThemAtSignIn()
        {
            GameServer.Player me = Start("Momo");
            MainGameBasePanel.Instance.OnButtonRecipeClicked();
            Frames(5);
            RecipesPanel recipes = Panel<RecipesPanel>();
            Assert.Equal("Herb Candy", recipes.FocusIcon.TextName.text);
            recipes.OnButtonRecipeLearnClicked();
            Frames(5);
            Confirm();
            Assert.True(Run(() => Panel<MixItemResultPanel>() != null), Why());
            Assert.Equal("Herb Candy", Panel<MixItemResultPanel>().MixItemNameText.text);
            // Learning leaves 70 CP. The mix level-up below needs 20, leaving 50 Creative.
            Assert.Equal("70", recipes.TextCp.text);
            // Learning the first recipe makes the next one in the tree learnable.
            Assert.True(recipes.CurrentTree.TreeIcons[1].CanLearn);
            Frames(300);
            recipes.Close();
            Frames(5);

            MainGameBasePanel.Instance.OnButtonMixClicked();
            Frames(5);
            Panel<MixItemPanel>().OnButtonLevelUpClicked();
            Frames(5);
            Assert.Equal("20", Panel<MixLevelPanel>().TextNeedCp.text);
            Panel<MixLevelPanel>().OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<MixItemPanel>().InfoUi.LevelUi.TextLevel.text == "2"), Why());
            Assert.Equal(50, me.Creative);

            // After a fresh sign-in, level 2 must come from the server, and a refresh must keep it
            // at 2.
            SignInAgain();
            Assert.True(ManagerSave.Flags.IsMixExist(1));
            Assert.Equal(2, ManagerSave.Flags.MixFlags.Find(x => x.flags_mixtable_id == 1).lv);
            bool refreshed = false;
            ManagerSave.Flags.RefreshMixtableFlags(() => refreshed = true);
            Assert.True(Run(() => refreshed), Why());
            Assert.Equal(2, ManagerSave.Flags.MixFlags.Find(x => x.flags_mixtable_id == 1).lv);
        }

        [Fact]
        public void Job12_MixAnItemAndFindItInTheBackpack()
        {
            GameServer.Player me = Start("Momo");
            // Mix table 1 is set to level 1 on the server, and the client picks it up at the next
            // sign-in.
            me.MixTables[1] = 1;
            SignInAgain();
            MainGameBasePanel.Instance.OnButtonMixClicked();
            Frames(5);
            MixItemPanel mix = Panel<MixItemPanel>();
            // The formula reads needed/held. One mix uses one Herb, so 1/3 becomes 1/2, matching
            // the x2 in the backpack below.
            Assert.Equal("Herb 1/3", mix.TextFormula.text);
            mix.OnButtonMixClicked();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(5);
            Assert.Equal("Herb 1/2", mix.TextFormula.text);
            Assert.Equal("x1", mix.MixListUi.Icons[0].TextCount.text);
            mix.OnButtonCloseClicked();
            Frames(5);

            Panel<DockPanel>().OnButtonBackpackClicked();
            Frames(5);
            BackpackPanel backpack = Panel<BackpackPanel>();
            // Mixing leaves the five equipments untouched.
            Assert.Equal(5, backpack.EquipListUi.Icons.Count);
            backpack.SetDefaultPage((int)BackpackPanel.eBackpackPage.Item);
            Assert.Contains("TextName \"Herb Candy\"", Screen);
            backpack.SetDefaultPage((int)BackpackPanel.eBackpackPage.Material);
            Assert.Equal(new[] { "Herb", "x2" }, new[] { backpack.MaterialListUi.Icons.Last().TextName.text, backpack.MaterialListUi.Icons.Last().TextCount.text });
            // The mixed Herb Candy (30002) is held once on the server.
            Assert.Equal(1, me.Holds(GameServer.OwnerKind.Item, 30002));
        }
    }
}
