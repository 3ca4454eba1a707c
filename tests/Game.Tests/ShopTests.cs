using System;
using System.Linq;
using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The jobs of gacha and recruit, the shop, cosplay and the pet room, each driven from the home screen through the game's own handlers.</summary>
    public class ShopTests : Session
    {
        /// <summary>The active list item of this type that inIs picks (not the list's template).</summary>
        static T Item<T>(Func<T, bool> inIs) where T : Component
        {
            // activeInHierarchy skips the hidden template items. First throws when nothing
            // matches, failing the test at this step.
            return UnityEngine.Object.FindObjectsOfType<T>().First(x => x.gameObject.activeInHierarchy && inIs(x));
        }

        /// <summary>Presses OK on the message box that is open.</summary>
        static void Confirm()
        {
            Assert.True(Run(() => CanvasControl.Instance.FindPanel<MessageBox>() != null));
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
        }

        bool Sent(string inPath)
        {
            // Log lines read "[GameServer] path " with a trailing space. The space stops "gacha"
            // from matching a longer path that begins with it.
            return Requests.Any(x => x.StartsWith("[GameServer] " + inPath + " "));
        }

        /// <summary>Opens the shop from the home screen's store button on inPage.</summary>
        static ShopPanel Shop(ShopPanel.EShopPage inPage)
        {
            MainGameBasePanel.Instance.OnButtonStoreClicked();
            Assert.True(Run(() => Panel<ShopPanel>() != null));
            // The page is set after the panel opens, and ten frames let its products appear.
            Panel<ShopPanel>().SetDefaultPage((int)inPage);
            Frames(10);
            return Panel<ShopPanel>();
        }

        static void Buy(ShopPanel inShop, int inProductId)
        {
            // Pets open ShopCharacterPanel and other goods open ShopGoodsPanel, each with its own
            // buy button.
            inShop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == inProductId));
            if (Panel<ShopGoodsPanel>() != null)
                Panel<ShopGoodsPanel>().OnButtonBuyClicked();
            else
                Panel<ShopCharacterPanel>().OnButtonBuyClicked();
            Frames(30);
        }

        /// <summary>The friend-point gacha, from the dock's friends button.</summary>
        static GachaFriendPanel FriendGacha()
        {
            CanvasControl.Instance.FindPanel<DockPanel>().OnButtonFriendsClicked();
            Assert.True(Run(() => Panel<FriendInfoPanel>() != null));
            Panel<FriendInfoPanel>().OnButtonGachaFriendClicked();
            Assert.True(Run(() => Panel<GachaFriendPanel>() != null));
            return Panel<GachaFriendPanel>();
        }

        [Fact]
        public void Job1_FriendGachaDrawsPetsAndDrawsAgainPayingFriendPoints()
        {
            NewPlayer("Momo");
            // 200 friend points are set on the server and loaded by the next sign-in.
            Me.FriendCoin = 200;
            SignInAgain();
            GachaFriendPanel gacha = FriendGacha();

            gacha.OnButtonSingleShotClicked(gacha.GashaponUi);
            Assert.True(Run(() => Panel<GachaFriendResultPanel>() != null && Panel<GachaFriendResultPanel>().AgainRoot.activeSelf), Why());
            Assert.Single(Panel<GachaFriendResultPanel>().Datas);
            // The first single shot is free, so the points stay at 200.
            Assert.Equal(200, Me.FriendCoin);

            Panel<GachaFriendResultPanel>().OnButtonAgainClicked();
            // Drawing again costs 20: 200 becomes 180.
            Assert.True(Run(() => ManagerSave.Player.FriendCoin == 180 && Panel<GachaFriendResultPanel>().AgainRoot.activeSelf), Why());
            Assert.Equal(180, Me.FriendCoin);
            Panel<GachaFriendResultPanel>().OnButtonCloseClicked();

            gacha.OnButtonMultiShotClicked(gacha.GashaponUi);
            Confirm();
            Assert.True(Run(() => Panel<GachaFriendResultPanel>() != null && Panel<GachaFriendResultPanel>().AgainRoot.activeSelf), Why());
            Assert.Equal(5, Panel<GachaFriendResultPanel>().Datas.Count);
            // The multi shot gives five draws for 90: 180 becomes 90.
            Assert.Equal(90, Me.FriendCoin);
            foreach (OwnerKindData drawn in Panel<GachaFriendResultPanel>().Datas)
                Assert.True(Me.Holds((int)drawn.Kind, drawn.Id) > 0);
        }

        [Fact]
        public void TheFreeFirstShotNeedsNoPointsAndIsUsedOnce()
        {
            NewPlayer("Momo");
            GachaFriendPanel gacha = FriendGacha();
            gacha.OnButtonSingleShotClicked(gacha.GashaponUi);
            Assert.True(Run(() => Panel<GachaFriendResultPanel>() != null && Panel<GachaFriendResultPanel>().AgainRoot.activeSelf), Why());
            Panel<GachaFriendResultPanel>().OnButtonCloseClicked();
            // Once the free shot is used, a single shot shows its cost of 20.
            Assert.Equal("20", gacha.GashaponUi.SingleShotCostUi.TextCost.text);

            gacha.OnButtonSingleShotClicked(gacha.GashaponUi);
            Assert.True(Run(() => Screen.Contains("\"Not enough friend points.\"")), Why());
            // Only the free draw reached the server; the second was stopped on the client with no
            // points.
            Assert.Single(Requests, x => x.StartsWith("[GameServer] gacha "));
        }

        [Fact]
        public void Job2_GachaOddsAreShownAndBoughtTicketsPayADraw()
        {
            NewPlayer("Momo");
            // Product 1203 gives 5 of ticket 1201.
            Buy(Shop(ShopPanel.EShopPage.CoinPackage), 1203);
            Assert.Equal(5, Me.Holds(GameServer.OwnerKind.Ticket, 1201));
            Panel<ShopPanel>().Close();

            GachaFriendPanel gacha = FriendGacha();
            gacha.OnButtonDetailClicked(gacha.GashaponUi);
            Assert.True(Run(() => Panel<GachaFriendDetailPanel>() != null));
            Assert.Contains("\"Pet fragments: 35%\"", Screen);
            Assert.Contains("\"Items: 50%\"", Screen);
            Panel<GachaFriendDetailPanel>().OnButtonCloseClicked();

            // With tickets held, the multi shot pays in tickets. All 5 are used and the friend
            // points stay at 0.
            Assert.True(gacha.GashaponUi.MultiShotCostUi.UseTicket);
            gacha.OnButtonMultiShotClicked(gacha.GashaponUi);
            Confirm();
            Assert.True(Run(() => Panel<GachaFriendResultPanel>() != null && Panel<GachaFriendResultPanel>().AgainRoot.activeSelf), Why());
            Assert.Equal(5, Panel<GachaFriendResultPanel>().Datas.Count);
            Assert.Equal(0, Me.Holds(GameServer.OwnerKind.Ticket, 1201));
            Assert.Equal(0, ManagerSave.Player.GetTicketCount(1201));
            Assert.Equal(0, Me.FriendCoin);
        }

        [Fact]
        public void ALotteryTicketInTheBackpackDrawsItsLottery()
        {
            NewPlayer("Momo");
            Buy(Shop(ShopPanel.EShopPage.CoinPackage), 1203);
            Panel<ShopPanel>().Close();
            CanvasControl.Instance.FindPanel<DockPanel>().OnButtonBackpackClicked();
            Assert.True(Run(() => Panel<BackpackPanel>() != null));
            Frames(5);
            Panel<BackpackPanel>().MainBoardUi.OnPageButtonClicked(Panel<BackpackPanel>().MainBoardUi.PageButtons[(int)BackpackPanel.eBackpackPage.Ticket]);
            Assert.True(Run(() => Screen.Contains("\"Gacha Ticket\"")), Why());

            Panel<BackpackPanel>().OnTicketClicked(Item<GeneralIcon>(x => x.GetData<unitTicket>() != null && x.DataId == 1201));
            Assert.True(Run(() => Panel<GachaResultPanel>() != null && Panel<GachaResultPanel>().AgainRoot.activeSelf), Why());
            Assert.Equal(GachaSourceParam.EGachaSourceType.Ticket, Panel<GachaResultPanel>().Param.Type);
            Assert.Single(Panel<GachaResultPanel>().Datas);
            // One ticket used from the backpack gives one draw: 5 becomes 4 on both server and
            // client.
            Assert.Equal(4, Me.Holds(GameServer.OwnerKind.Ticket, 1201));
            Assert.Equal(4, ManagerSave.Player.GetTicketCount(1201));
        }

        /// <summary>The capsule-toy button, then the scout picked in the list (kept in the LastPickCharacter pref).</summary>
        static HawkeyeCenterPanel Recruit()
        {
            MainGameBasePanel.Instance.OnButtonCapsuleToyClicked();
            Assert.True(Run(() => Panel<HawkeyeCenterPanel>() != null));
            Panel<HawkeyeCenterPanel>().OnButtonExplorerClicked();
            Assert.True(Run(() => Panel<SelectCharacterPanel>() != null));
            Panel<SelectCharacterPanel>().OnButtonCharacterClicked(Item<CharacterIcon>(x => x.Character != null));
            return Panel<HawkeyeCenterPanel>();
        }

        [Fact]
        public void Job3_RecruitSearchesWithTheScoutIsCancelledAndFinishedEarly()
        {
            NewPlayer("Momo");
            HawkeyeCenterPanel hawkeye = Recruit();
            // The pick is kept in prefs. A new player's only pet is StartCharacter.
            Assert.Equal(GameServer.Player.StartCharacter, PlayerPrefs.GetInt(HawkeyeCenterPanel.PrefLastPickKey));

            hawkeye.OnButtonSingleRecruitClicked();
            Assert.True(Run(() => hawkeye.ButtonCancelRecruit.gameObject.activeSelf), Why());
            Assert.Equal(GameServer.Recruit.Searching, Me.Recruit.Status);
            hawkeye.OnButtonCancelRecruitClicked();
            Confirm();
            Assert.True(Run(() => hawkeye.ButtonFreeRecruit.gameObject.activeSelf), Why());
            Assert.Equal(GameServer.Recruit.None, Me.Recruit.Status);

            hawkeye.OnButtonSingleRecruitClicked();
            Assert.True(Run(() => hawkeye.ButtonFinishNow.gameObject.activeSelf), Why());
            hawkeye.OnButtonFinishNowClicked();
            Confirm();
            Assert.True(Run(() => Panel<InterviewListPanel>() != null), Why());
            // Finishing early costs 20 crystals and moves the recruit to the interview.
            Assert.Equal(GameServer.Player.StartCrystal - 20, Me.Crystal);
            Assert.Equal(GameServer.Recruit.Interview, Me.Recruit.Status);
        }

        [Fact]
        public void Job4_InterviewJoinsAPetGivesUpOneAndExchangesAnOwnedOneForMedals()
        {
            NewPlayer("Momo");
            HawkeyeCenterPanel hawkeye = Recruit();
            hawkeye.OnButtonPayRecruitClicked();
            Assert.True(Run(() => Panel<InterviewListPanel>() != null), Why());
            Assert.Equal(2, Me.Recruit.Candidates.Count);
            // The candidate worth fewer medals joins, index 0 on a tie. Candidates[i][0] is the
            // pet's ID.
            int join = Medals(Me.Recruit.Candidates[0][0]) <= Medals(Me.Recruit.Candidates[1][0]) ? 0 : 1;
            int joined = Me.Recruit.Candidates[join][0];
            int other = Me.Recruit.Candidates[1 - join][0];
            int medals = Medals(joined);

            Panel<InterviewListPanel>().OnButtonCharacterClicked(Item<RecruitCharacterIcon>(x => x.Index == join && x.Data != null));
            Assert.True(Run(() => Panel<InterviewDetailPanel>() != null));
            Panel<InterviewDetailPanel>().OnButtonDoJoinClicked();
            Confirm();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Assert.NotNull(ManagerSave.Player.FindCharacter(joined));
            // Crystals fall by 30 plus twice the pet's medals. A 5-medal pet costs 30 + 10 = 40.
            Assert.Equal(GameServer.Player.StartCrystal - 30 - medals * 2, Me.Crystal);
            Panel<RewardPanel>().OnButtonConfirmClicked();

            Panel<InterviewListPanel>().OnButtonCancelJoinClicked(Item<RecruitCharacterIcon>(x => x.Index == 1 - join && x.Data != null));
            Confirm();
            Assert.True(Run(() => Panel<HawkeyeCenterPanel>() != null && Me.Recruit.Status == GameServer.Recruit.None), Why());
            // The candidate given up is not owned on the server.
            Assert.Null(Me.Character(other));

            Panel<HawkeyeCenterPanel>().OnButtonPayRecruitClicked();
            Assert.True(Run(() => Panel<InterviewListPanel>() != null), Why());
            int index = Me.Recruit.Candidates.FindIndex(x => x[0] == joined);
            Panel<InterviewListPanel>().OnButtonCharacterClicked(Item<RecruitCharacterIcon>(x => x.Index == index && x.Data != null));
            Assert.True(Run(() => Panel<InterviewDetailPanel>() != null && Panel<InterviewDetailPanel>().ButtonExangeMedal.gameObject.activeSelf));
            Panel<InterviewDetailPanel>().OnButtonExangeMedalClicked();
            Confirm();
            // The exchange pays the pet's medal count as ticket 20000.
            Assert.True(Run(() => ManagerSave.Player.GetTicketCount(20000) == medals), Why());
            Assert.Equal(medals, Me.Holds(GameServer.OwnerKind.Ticket, 20000));
        }

        /// <summary>The medals a pet is worth (Recruit_0/1/2 by its JoinType).</summary>
        static int Medals(int inCharacterId)
        {
            // JoinType picks the key: JoinType 1 reads the parameter "Recruit_1".
            return GameServer.Tables.Parameter("Recruit_" + GameServer.Tables.Int(GameServer.Tables.Row("Characters", inCharacterId), "JoinType"));
        }

        [Fact]
        public void Job5_TheShopOpensOnItsPageFromTheStoreAndTheHeadersCoinAndCrystal()
        {
            NewPlayer("Momo");
            MainGameBasePanel.Instance.OnButtonStoreClicked();
            // The store button opens on the Crystal page.
            Assert.True(Run(() => Panel<ShopPanel>() != null && Screen.Contains("\"60 Crystals\"")), Why());
            Assert.Equal(ShopPanel.EShopPage.Crystal, Panel<ShopPanel>().CurrentPage);
            Assert.Contains("\"Monthly Card\"", Screen);
            Panel<ShopPanel>().Close();
            Frames(5);

            // The coin header opens the CrystalPackage page, where Coin Bag is sold.
            CanvasControl.Instance.FindPanel<InspectPanel>().OnButtonCoinClicked();
            Assert.True(Run(() => Panel<ShopPanel>() != null && Screen.Contains("\"Coin Bag\"")), Why());
            Assert.Equal(ShopPanel.EShopPage.CrystalPackage, Panel<ShopPanel>().CurrentPage);
            Panel<ShopPanel>().Close();
            Frames(5);

            CanvasControl.Instance.FindPanel<InspectPanel>().OnButtonCrystalClicked();
            Assert.True(Run(() => Panel<ShopPanel>() != null && Screen.Contains("\"60 Crystals\"")), Why());
        }

        [Fact]
        public void Job6_APetAGoodAndATicketAreBoughtWithCoinAndCrystal()
        {
            NewPlayer("Momo");
            ShopPanel shop = Shop(ShopPanel.EShopPage.Character);
            Buy(shop, 1201);
            Assert.True(Run(() => Panel<ZalviMex.PetIsComing>() != null), Why());
            // Product 1201 on the Character page gives pet 16001.
            Assert.NotNull(Me.Character(16001));
            Assert.Contains("\"2,000\"", Screen);

            shop.SetDefaultPage((int)ShopPanel.EShopPage.CoinPackage);
            Buy(shop, 1202);
            Assert.True(Run(() => ManagerSave.Player.ShopItems.Count == 1), Why());
            Assert.Equal(1, ManagerSave.Player.GetValidShopRecord(1202).count);
            // After the first purchase of 1202 its record count is 1, and the screen shows 1/2.
            Assert.Contains("\"1/2\"", Screen);

            // The ticket offer sells one Gacha Ticket for 10 crystals, and TicketBuys records the
            // purchase.
            MessageBoxHelper.ShowTicketNotEnougth(1201, x => { });
            Assert.Contains("\"Buy one Gacha Ticket for 10 ", Screen);
            Confirm();
            Assert.True(Run(() => ManagerSave.Player.GetTicketCount(1201) == 1), Why());
            Assert.Equal(GameServer.Player.StartCrystal - 10, Me.Crystal);
            Assert.Equal(1, Me.TicketBuys[1201]);
        }

        [Fact]
        public void Job7_CrystalsForRealMoneyStayUnpaid()
        {
            NewPlayer("Momo");
            int mails = Me.Mails.Count;
            ShopPanel shop = Shop(ShopPanel.EShopPage.Crystal);
            Assert.True(Run(() => Screen.Contains("\"60 Crystals\"")));
            shop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == 1206));
            // A real-money product only requests an order ID and never reports a purchase.
            // Crystals and mail stay as they were.
            Assert.True(Run(() => Screen.Contains("\"The purchase did not go through. Nothing was charged.\"")), Why());
            Assert.True(Sent("iapb/orderid"));
            Assert.False(Sent("iapb/behind"));
            Assert.Equal(GameServer.Player.StartCrystal, Me.Crystal);
            Assert.Equal(mails, Me.Mails.Count);
        }

        [Fact]
        public void Job8_AMonthlyCardHolderClaimsTheDailyRewardAndAPackageHidesForTheDay()
        {
            NewPlayer("Momo");
            // NextReceive a minute in the past makes the day's reward claimable now.
            Me.MonthlyCards.Add(new GameServer.MonthlyCard { Id = 1, Expires = DateTime.UtcNow.AddDays(30), NextReceive = DateTime.UtcNow.AddMinutes(-1) });
            // The EditTeam tutorial key is set before the sign-in that reads the prefs.
            PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.EditTeam), 999);
            SignInAgain();
            Assert.True(Run(() => Panel<MonthlyCardUi>() != null && Panel<MonthlyCardUi>().ButtonReceive.gameObject.activeSelf), Why());

            ShopPanel shop = Shop(ShopPanel.EShopPage.Crystal);
            Assert.True(Run(() => Screen.Contains("\"Monthly Card\"")));
            shop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == 1208));
            Assert.True(Run(() => Panel<ShopMonthlyPanel>() != null && Panel<ShopMonthlyPanel>().ButtonReceive.interactable));
            Panel<ShopMonthlyPanel>().OnButtonReceiveClicked();
            // The daily reward is 10 crystals, and no second claim is allowed that day.
            Assert.True(Run(() => ManagerSave.Player.PlayerCrystal == GameServer.Player.StartCrystal + 10), Why());
            Assert.Equal(GameServer.Player.StartCrystal + 10, Me.Crystal);
            Assert.False(ManagerSave.Player.VipInfo.IsAllowReceive());
            shop.Close();

            IapProductHelper.ShowPackageProduct();
            Assert.True(Run(() => Panel<ShopMonthlyPanel>() != null && Screen.Contains("\"Taro Pack\"")));
            // "Today off" stores TodayOff_1209, and the next ShowPackageProduct opens no panel.
            Panel<ShopMonthlyPanel>().OnToggleTodayOffChanaged(true);
            Assert.True(PlayerPrefs.HasKey("TodayOff_1209"));
            Frames(5);
            IapProductHelper.ShowPackageProduct();
            Frames(5);
            Assert.Null(Panel<ShopMonthlyPanel>());
        }

        [Fact]
        public void Job9_APetBoughtAsAGiftArrivesInTheFriendsMail()
        {
            GameServer.Player friend = NewPlayer("Momo");
            int mails = friend.Mails.Count;
            GameServer.Player me = NewPlayer("Pudding");
            me.Friends.Add(friend.PlayerId);
            friend.Friends.Add(me.PlayerId);
            // 50 bought crystals sit on top of the start crystals. The gift is paid from them: 50
            // becomes 20.
            me.BuyCrystal = 50;
            me.Crystal = GameServer.Player.StartCrystal + 50;
            SignInAgain();

            ShopPanel shop = Shop(ShopPanel.EShopPage.Character);
            shop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == 1201));
            Panel<ShopPresentUI>().OnButtonPresentClicked();
            Assert.True(Run(() => Panel<PresentFriendPanel>() != null && Screen.Contains("\"Momo\"")), Why());
            Panel<PresentFriendPanel>().OnIconClicked(Item<FriendInfoUI>(x => x.InfoData != null));
            Confirm();
            Assert.True(Run(() => Screen.Contains("\"Your gift is on its way to Momo.\"")), Why());
            Assert.Equal(20, me.BuyCrystal);
            Assert.Equal(20, ManagerSave.Player.RealCrystal);
            Assert.Equal(mails + 1, friend.Mails.Count);
            GameServer.Mail gift = friend.Mails[mails];
            Assert.Equal("Pudding", gift.Sender);
            // A gift entry is kind, ID and count: one pet 16001.
            Assert.Equal(new[] { GameServer.OwnerKind.Character, 16001, 1 }, gift.Gift[0]);
        }

        [Fact]
        public void Job10_AnOutfitIsPreviewedBoughtWornAndTakenOff()
        {
            NewPlayer("Momo");
            ShopPanel shop = Shop(ShopPanel.EShopPage.Cosplay);
            shop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == 1205));
            // Opening the outfit panel requests crystalInfo.
            Assert.True(Run(() => Panel<ShopCosplayPanel>() != null && Sent("info/crystalInfo")), Why());
            Assert.Contains("HpText \"+10%\"", Screen);
            Assert.Contains("TitleText \"Sailor Mochi\"", Screen);

            Panel<ShopCosplayPanel>().OnButtonBuyClicked();
            Assert.True(Run(() => Me.Character(GameServer.Player.StartCharacter).Cosplay == 1201 && Panel<ShopCosplayPanel>() == null), Why());
            // The outfit costs 30 crystals. The welcome character pref is updated to the outfit.
            Assert.Equal(GameServer.Player.StartCrystal - 30, Me.Crystal);
            Assert.Equal(1201, ManagerSave.Player.FindCharacter(GameServer.Player.StartCharacter).CosplayId);
            Assert.Contains("Sailor", PlayerPrefs.GetString(WelcomeCharacter.WelcomeCharacterKey));

            shop.OnProductIconClicked(Item<ShopProductIcon>(x => x.Data != null && x.Data.Id == 1205));
            Assert.True(Run(() => Panel<ShopCosplayPanel>() != null));
            // The entry with CosplayId 0 is no outfit, so wearing it takes the outfit off.
            Panel<CosplayShopIconList>().OnIconClicked(Item<CosplayShopIcon>(x => x.CosplayData != null && x.CosplayId == 0));
            Panel<ShopCosplayPanel>().OnButtonWearingClicked();
            Assert.True(Run(() => Me.Character(GameServer.Player.StartCharacter).Cosplay == 0), Why());
        }

        /// <summary>The toy slot inIndex of the right room.</summary>
        static ToyPlaceHolder Slot(int inIndex)
        {
            return MainGameBasePanel.Instance.ToyPlaceManager.ToyPlaceHolders[inIndex];
        }

        /// <summary>The toy on slot 1 plays (its buff has an effect), as the client knows it.</summary>
        static bool Woken()
        {
            ZalviMex.NetworkData.BuffData buff = ManagerSave.Player.Buffs.GetToyBuff(1);
            return buff != null && buff.buff_effect != null;
        }

        [Fact]
        public void Job11_AToyIsPlacedWokenFinishedNowAndCollected()
        {
            NewPlayer("Momo");
            ShopPanel shop = Shop(ShopPanel.EShopPage.CoinPackage);
            Buy(shop, 1202);
            shop.Close();
            MainGameBasePanel.Instance.OnButtonToRightRoomClicked();

            Slot(1).OnPlaceHolderClicked();
            Assert.True(Run(() => Panel<BackpackPanel>() != null && Screen.Contains("\"Coin Drum\"")), Why());
            Panel<BackpackPanel>().OnToyClicked(Item<GeneralIcon>(x => x.Data is unitShopItem));
            Assert.True(Run(() => Slot(1).ShopItem != null), Why());
            Assert.NotNull(Me.Toys[1]);

            Slot(1).OnToyStatusClicked();
            Panel<ToyOptionPanel>().OnButtonRechargeClicked();
            Confirm();
            Assert.True(Run(Woken), Why());
            // The toy cost 500 coin and waking it 100: 5,000 - 600.
            Assert.Equal(GameServer.Player.StartCoin - 500 - 100, Me.Coin);

            Slot(1).OnToyStatusClicked();
            Panel<ToyOptionPanel>().OnButtonFinishNowClicked();
            Confirm();
            Assert.True(Run(() => !Woken()), Why());
            // Finishing now costs 10 crystals and pays the 300 coin output at once.
            Assert.Equal(GameServer.Player.StartCoin - 600 + 300, Me.Coin);
            Assert.Equal(GameServer.Player.StartCrystal - 10, Me.Crystal);
            Assert.True(Run(() => ManagerSave.Player.PlayerCoin == Me.Coin));

            // A toy woken ShopTime (and a little more) ago has played out: its output is collected.
            Server.ShopClockOffset = TimeSpan.FromSeconds(-605);
            Slot(1).OnToyStatusClicked();
            Panel<ToyOptionPanel>().OnButtonRechargeClicked();
            Confirm();
            Assert.True(Run(Woken), Why());
            // The clock offset is back to zero before the status click, which then collects the
            // output.
            Server.ShopClockOffset = TimeSpan.Zero;
            Slot(1).OnToyStatusClicked();
            Assert.True(Run(() => !Woken()), Why());
            // A second wake at 100 makes 700 spent, and two outputs of 300 make 600 received.
            Assert.Equal(GameServer.Player.StartCoin - 700 + 600, Me.Coin);
            // The collect request names slot 1 with flag 0.
            Assert.Contains("toy/receive {\"index\":1,\"flag\":0}", string.Join("\n", Requests));
        }

        [Fact]
        public void Job12_DecorationsAreBoughtAndPutUpInTheRoom()
        {
            NewPlayer("Momo");
            CanvasControl.Instance.FindPanel<DockPanel>().OnButtonPetRoomClicked();
            Assert.True(Run(() => Panel<DecorationPanel>() != null));
            Item<DecorationIcon>(x => x.Decoration.Id == 1201).OnButtonBuyClicked();
            Assert.True(Run(() => Me.Decorations.Contains(1201)), Why());
            // The decoration costs 20 crystals, and the header shows the new total.
            Assert.Equal(GameServer.Player.StartCrystal - 20, Me.Crystal);
            Assert.True(Run(() => Screen.Contains("\"" + (GameServer.Player.StartCrystal - 20) + "\"") && Screen.Contains("LabelOwned \"Owned\"")), Why());

            Item<DecorationIcon>(x => x.Decoration.Id == 1201).OnButtonApplyClicked();
            Assert.True(Run(() => ManagerSave.Player.ApplyDecorations[0] == 1201), Why());
            // Applied decorations are kept per slot; this wall decoration takes slot 0.
            Assert.Equal(new[] { 1201, 0 }, Me.AppliedDecorations);
            Assert.Equal("Decoration_Wall_1201", MainGameBasePanel.Instance.DecorationManager.ImageDecorations[0].sprite.name);
        }

        [Fact]
        public void ToysAndDecorationsLastToTheNextSignIn()
        {
            NewPlayer("Momo");
            // A toy still playing for 5 more minutes must come back woken after the sign-in.
            Me.Toys[1] = new GameServer.ToyBuff { Item = Me.AddShopItems(1201, 1)[0], Playing = true, Ends = DateTime.UtcNow.AddMinutes(5) };
            Me.Decorations.Add(1201);
            Me.AppliedDecorations[0] = 1201;
            SignInAgain();

            Assert.NotNull(Slot(1).ShopItem);
            Assert.True(Woken());
            Assert.Equal("Decoration_Wall_1201", MainGameBasePanel.Instance.DecorationManager.ImageDecorations[0].sprite.name);
        }

        [Fact]
        public void Mistake_ADrawWithTooFewFriendPointsIsStoppedWithItsMessage()
        {
            NewPlayer("Momo");
            GachaFriendPanel gacha = FriendGacha();
            gacha.OnButtonMultiShotClicked(gacha.GashaponUi);
            Assert.True(Run(() => CanvasControl.Instance.FindPanel<MessageBox>() != null));
            Assert.Contains("\"Not enough friend points.\"", Screen);
            Frames(10);
            // The draw is stopped on the client: no gacha request is sent, and the points stay 0.
            Assert.False(Sent("gacha"));
            Assert.Equal(0, Me.FriendCoin);
            Assert.Null(Panel<GachaFriendResultPanel>());
        }
    }
}
