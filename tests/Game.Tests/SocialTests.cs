using System.Linq;
using UGui;
using UnityEngine;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>The jobs of friends, chat and the guild, played by several accounts on one server stand-in.</summary>
    public class SocialTests : Session
    {
        /// <summary>Makes the two players friends on the server (for jobs that start from friends).</summary>
        static void BeFriends(GameServer.Player inA, GameServer.Player inB)
        {
            // Friendship is kept on both sides, so both lists need the other id; Job1 checks that
            // removal clears both.
            inA.Friends.Add(inB.PlayerId);
            inB.Friends.Add(inA.PlayerId);
        }

        /// <summary>Opens the friend panel from the dock on inPage.</summary>
        static FriendInfoPanel OpenFriends(FriendInfoPanel.eFriendInfoPage inPage)
        {
            Object.FindObjectOfType<DockPanel>().OnButtonFriendsClicked();
            Assert.True(Run(() => Panel<FriendInfoPanel>() != null));
            Frames(5);
            FriendInfoPanel panel = Panel<FriendInfoPanel>();
            // Page buttons are indexed by the enum value, so the enum order must match the button
            // order.
            PageButton button = panel.MainBoardUi.PageButtons[(int)inPage];
            // Clicked only when not on, since the panel may already open on that page.
            if (!button.IsOn)
                panel.MainBoardUi.OnPageButtonClicked(button);
            Frames(20);
            Assert.Equal(inPage, panel.Currentpage);
            return panel;
        }

        /// <summary>Waits until the screen print shows inText.</summary>
        void Shows(string inText)
        {
            // The 600 frame limit keeps a missing text from hanging the test; Why() adds the state
            // to the failure.
            Assert.True(Run(() => Screen.Contains(inText), 600), inText + "\n" + Why());
        }

        /// <summary>Waits until the screen print no longer shows inText.</summary>
        void Gone(string inText)
        {
            Assert.True(Run(() => !Screen.Contains(inText), 600), inText + "\n" + Why());
        }

        /// <summary>Answers the open message box with OK.</summary>
        static void Confirm()
        {
            Assert.True(Run(() => Panel<MessageBox>() != null));
            Panel<MessageBox>().OnButtonConfirmClicked();
            Frames(20);
        }

        [Fact]
        public void Job1_ListFriendsAndRemoveOne()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            BeFriends(alice, carol);
            // The account made last is the one signed in; signing in again makes the client load
            // the server changes made after sign-up.
            SignInAgain();

            OpenFriends(FriendInfoPanel.eFriendInfoPage.MyFriend);
            Shows("TextPlayerName \"Bob\"");
            Shows("TextPlayerName \"Carol\"");

            // Rows with no InfoData are skipped, so only rows bound to a player can match.
            FriendInfoUI carolRow = Object.FindObjectsOfType<FriendInfoUI>().First(x => x.InfoData != null && x.PlayerId == carol.PlayerId);
            carolRow.OnButtonDeleteClick();
            Confirm();
            Gone("\"Carol\"");
            Shows("TextPlayerName \"Bob\"");
            // The removal must reach both players' lists, not only Alice's.
            Assert.DoesNotContain(carol.PlayerId, alice.Friends);
            Assert.DoesNotContain(alice.PlayerId, carol.Friends);
        }

        [Fact]
        public void Job2_SuggestedListSearchByIdAndAsk()
        {
            GameServer.Player alice = NewPlayer("Alice");
            GameServer.Player bob = NewPlayer("Bob");
            OpenFriends(FriendInfoPanel.eFriendInfoPage.SearchFriend);
            Shows("TextPlayerName \"Alice\"");

            // Dave signs up after Bob's list came: found by id only.
            GameServer.Player dave = Server.State.CreatePlayer(Server.State.GetAccount("dave"), "Dave", 0, 1, System.DateTime.UtcNow);
            SearchFriendPage search = Panel<SearchFriendPage>();
            search.TextSearchID.text = dave.PlayerId;
            search.OnInputTextEditOver();
            Shows("TextPlayerName \"Dave\"");
            // A search by id replaces the suggested list rather than adding to it.
            Assert.DoesNotContain("TextPlayerName \"Alice\"", Screen);

            Object.FindObjectsOfType<FriendSearchUI>().First(x => x.InfoData != null && x.PlayerId == dave.PlayerId).OnButtonDetailClick();
            // The ask is stored on the receiver, under the asker's id.
            Assert.True(Run(() => dave.FriendAsks.Contains(bob.PlayerId)), Why());
            Frames(10);
            Shows("TextInvite \"Invited\"");
        }

        [Fact]
        public void Job3_AcceptOneRefuseOneAndTheOtherSeesIt()
        {
            GameServer.Player bob = NewPlayer("Bob");
            // DataPath read right after NewPlayer belongs to that account and is kept to sign back
            // in as it later.
            string bobPath = DataPath;
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player alice = NewPlayer("Alice");
            string alicePath = DataPath;
            alice.FriendAsks.Add(bob.PlayerId);
            alice.FriendAsks.Add(carol.PlayerId);
            SignInAgain(alicePath);

            OpenFriends(FriendInfoPanel.eFriendInfoPage.NoticeFriend);
            // Two asks against the limit of 20 shown.
            Shows("TextInviteCount \"2/20\"");
            FriendNotienUI[] rows = Object.FindObjectsOfType<FriendNotienUI>().Where(x => x.InfoData != null).ToArray();
            rows.First(x => x.PlayerId == bob.PlayerId).OnButtonDetailClick();
            Assert.True(Run(() => alice.Friends.Contains(bob.PlayerId)), Why());
            rows.First(x => x.PlayerId == carol.PlayerId).OnButtonDeleteClick();
            // Accepting and refusing both remove the ask, so the count reaches 0 only after both.
            Assert.True(Run(() => alice.FriendAsks.Count == 0), Why());
            Frames(10);
            Shows("TextInviteCount \"0/20\"");
            Assert.DoesNotContain(carol.PlayerId, alice.Friends);

            // Bob sees Alice as a friend because accepting adds the friendship on both sides.
            SignInAgain(bobPath);
            OpenFriends(FriendInfoPanel.eFriendInfoPage.MyFriend);
            Shows("TextPlayerName \"Alice\"");
        }
    
        [Fact]
        public void Job4_GiftToAllFriends()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            BeFriends(alice, carol);
            alice.Items[30001] = 3;
            int bobMails = bob.Mails.Count;
            int carolMails = carol.Mails.Count;
            SignInAgain();

            OpenFriends(FriendInfoPanel.eFriendInfoPage.MyFriend);
            Shows("TextPlayerName \"Carol\"");
            MyFriendPage page = Panel<MyFriendPage>();
            page.OnButtonSupperAllCount();
            Frames(5);
            page.OnSelectItem();
            Confirm();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Shows("TextSupper \"Given today\"");
            // 3 items given one each to 2 friends leaves 1.
            Assert.Equal(1, alice.Items[30001]);
            Assert.Equal(bobMails + 1, bob.Mails.Count);
            Assert.Equal(carolMails + 1, carol.Mails.Count);
            Assert.Equal("Alice sent you a gift.", carol.Mails.Last().Content);
            // The client save must agree with the server count after the gift.
            Assert.Equal(1, ManagerSave.Player.Items.Find(x => x.DataID == 30001).OwnerCount);
        }
    
        [Fact]
        public void Job5_VisitFriendsPetRoomsAndShineAPet()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            BeFriends(alice, carol);
            SignInAgain();

            Object.FindObjectOfType<DockPanel>().OnButtonGoFriendRoomClicked();
            Assert.True(Run(() => Panel<FriendInteractivePanel>() != null), Why());
            Frames(5);
            FriendInteractiveInfo bobCard = Object.FindObjectsOfType<FriendInteractiveInfo>().First(x => x.Data is FriendInfoData d && d.PlayerID == bob.PlayerId);
            Panel<FriendInteractivePanel>().OnButtonFriendInteractiveClicked(bobCard);
            Shows("FriendName \"Bob's room\"");
            // Opening the room adds one to the visited friend's popularity.
            Assert.Equal(1, bob.Popularity);

            Panel<FriendPetRoomPanel>().OnButtonNextFriendClicked(true);
            Shows("FriendName \"Carol's room\"");

            FriendPetRoomPanel room = Panel<FriendPetRoomPanel>();
            // Event buttons turn on only after the room loads, so wait for an active one.
            Assert.True(Run(() => room.ButtonEventList.Exists(x => x.gameObject.activeInHierarchy)), Why());
            room.OnButtonEventClicked(room.ButtonEventList.First(x => x.gameObject.activeInHierarchy));
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Assert.Contains(carol.PlayerId, alice.ShinedToday);
            // Shining a pet gives 10 friend coins here.
            Assert.Equal(10, alice.FriendCoin);
        }
    
        /// <summary>Opens the first friend's pet room from the dock.</summary>
        void VisitFirstFriend(string inRoom)
        {
            Object.FindObjectOfType<DockPanel>().OnButtonGoFriendRoomClicked();
            Assert.True(Run(() => Panel<FriendInteractivePanel>() != null), Why());
            Frames(5);
            Panel<FriendInteractivePanel>().OnButtonFriendInteractiveClicked(Object.FindObjectsOfType<FriendInteractiveInfo>().First(x => x.Data != null));
            Shows("FriendName \"" + inRoom + "\"");
            // The extra frames let the room's pets and their chat appear before callers read them.
            Frames(90);
        }

        [Fact]
        public void Job5_CareForAFriendsPetOnceADayEachAndItsChatShowsIt()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            SignInAgain();
            VisitFirstFriend("Bob's room");
            FriendPetRoomPanel room = Panel<FriendPetRoomPanel>();
            PetInBase pet = room.TeamMembers.Members[0];
            // On a first visit the pet's chat has text.
            Assert.NotEqual("", pet.PetChat.ChatText.text);

            room.OnButtonPetClicked(pet);
            Assert.True(Run(() => Panel<PetInteractivePanel>() != null), Why());
            Panel<PetInteractivePanel>().OnButtonActionClicked((int)EInteractiveAction.Walk);
            // Care is recorded under the friend's id, with the list of actions done today.
            Assert.True(Run(() => alice.PettedToday.ContainsKey(bob.PlayerId)), Why());
            Panel<PetInteractivePanel>().OnButtonActionClicked((int)EInteractiveAction.Feed);
            Frames(30);
            Panel<PetInteractivePanel>().OnButtonActionClicked((int)EInteractiveAction.Walk);
            Frames(30);
            // Three taps give two entries: Walk then Feed are recorded once each, and the second
            // Walk adds neither an entry nor a request, so each action counts once a day per
            // friend.
            Assert.Equal(new[] { 1, 2 }, alice.PettedToday[bob.PlayerId]);
            Assert.Equal(2, Requests.Count(x => x.Contains("Friend_Omiyage")));

            // Walked and fed today: on the next visit the friend's pet no longer asks for food.
            Panel<PetInteractivePanel>().ClosePanel();
            room.OnButtonCloseClicked();
            Assert.True(Run(() => Panel<FriendPetRoomPanel>() == null), Why());
            VisitFirstFriend("Bob's room");
            // After both Walk and Feed the chat is empty on the next visit.
            Assert.Equal("", Panel<FriendPetRoomPanel>().TeamMembers.Members[0].PetChat.ChatText.text);
        }

        [Fact]
        public void AFriendsRoomShowsTheFriendsToysAndDecorations()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            // Item id 1201 is used both as a toy in slot 2 and as the applied wall decoration; the
            // screen names both by that id.
            bob.Toys[2] = new GameServer.ToyBuff { Item = bob.AddShopItems(1201, 1)[0] };
            bob.Decorations.Add(1201);
            bob.AppliedDecorations[0] = 1201;
            SignInAgain();

            VisitFirstFriend("Bob's room");
            Shows("ToyPlace_1201 [ToyPlace_1201]");
            Shows("[Decoration_Wall_1201]");
        }
    
        /// <summary>The row of the open list of type T whose data is that player's.</summary>
        static FriendBoardItem BoardItem(string inPlayerId)
        {
            return Object.FindObjectsOfType<FriendBoardItem>().First(x => x.gameObject.activeInHierarchy && x.Data != null && x.Data.player_id == inPlayerId);
        }

        /// <summary>Opens the message board of the friend's room once the board has answered.</summary>
        void OpenRoomBoard()
        {
            // The board icon is used only after the room's homepage/info request has been sent.
            Assert.True(Run(() => Requests.Any(x => x.Contains("homepage/info {\"id\""))), Why());
            Frames(10);
            Panel<FriendPetRoomPanel>().GetComponentInChildren<FriendMessageBoardIconPanel>().OnMsgButtonClicked();
        }

        [Fact]
        public void Job6_MessageBoardPostDeleteIntroduction()
        {
            GameServer.Player alice = NewPlayer("Alice");
            string alicePath = DataPath;
            GameServer.Player bob = NewPlayer("Bob");
            BeFriends(alice, bob);
            SignInAgain();

            // Bob writes on Alice's board from her room, takes it back, writes again.
            VisitFirstFriend("Alice's room");
            OpenRoomBoard();
            FriendBoardPanel board = Panel<FriendBoardPanel>();
            Assert.NotNull(board);
            board.BoardEdit.text = "Hello Alice";
            board.OnSendMsgButtonClicked();
            Shows("Msg \"Hello Alice\"");
            // The writer can delete his own message on another player's board.
            board.OnDeleteBoardButtonClicked(BoardItem(bob.PlayerId));
            Confirm();
            Gone("Msg \"Hello Alice\"");
            // Deleting removes the message on the server, not only on screen.
            Assert.Empty(alice.Board);
            board.BoardEdit.text = "Nice room";
            board.OnSendMsgButtonClicked();
            Shows("Msg \"Nice room\"");

            // Alice reads it on her own board, sets her introduction and deletes the message.
            SignInAgain(alicePath);
            // The newest message shows on Alice's own board icon before the board is opened.
            Shows("TextMessage \"Nice room\"");
            Panel<FriendMessageBoardIconPanel>().OnMsgButtonClicked();
            board = Panel<FriendBoardPanel>();
            Shows("Msg \"Nice room\"");
            board.TextMyInfo.text = "I like cats";
            board.OnMyInfoEndEdit();
            // Setting the introduction asks for confirmation before it is sent.
            Confirm();
            Assert.True(Run(() => alice.Introduction == "I like cats"), Why());
            board.OnDeleteBoardButtonClicked(BoardItem(bob.PlayerId));
            Confirm();
            Gone("Msg \"Nice room\"");
            Assert.Empty(alice.Board);
            Shows("TextMyInfo \"I like cats\"");
        }
    
        /// <summary>Opens the chat from the header and sends inText on the channel shown.</summary>
        static ChatPanel Say(string inText)
        {
            ChatPanel chat = Panel<ChatPanel>();
            // An open chat panel is reused; the header button is used only when none is open.
            if (chat == null)
            {
                Object.FindObjectOfType<InspectPanel>().OnButtonChatClicked();
                Assert.True(Run(() => Panel<ChatPanel>() != null));
                chat = Panel<ChatPanel>();
            }
            chat.MyInput.text = inText;
            chat.OnButtonSendClicked();
            Frames(20);
            return chat;
        }

        [Fact]
        public void Job8_WorldChatBannedWordsAndNewsTicker()
        {
            NewPlayer("Bob");
            Say("Hello world");
            Shows("MessageText \"Hello world\"");
            Say("you are stupid");
            // The banned word is masked on screen.
            Shows("MessageText \"you are ****\"");

            NewPlayer("Alice");
            Server.PostNews("Server maintenance at noon");
            Say("Hi Bob");
            // A new account sees earlier world chat and the news in its chat.
            Shows("MessageText \"Hello world\"");
            Shows("MessageText \"you are ****\"");
            Shows("MessageText \"Server maintenance at noon\"");
            // The server keeps the text as typed; only the screen shows the banned word as "****",
            // and the posted news is not part of WorldChat.
            Assert.Equal(new[] { "Hello world", "you are stupid", "Hi Bob" }, Server.State.WorldChat.Select(x => x.Message));

            // Past the tutorial, the ticker asks every 30 s (simulated time) and scrolls the news.
            PlayerPrefs.SetInt("AllTutorialByPass", 1);
            PlayerPrefs.Save();
            SignInAgain();
            Assert.True(Run(() => Panel<NewsTickerPanel>() != null, 2000), Why());
            Shows("TextMessage \"Server maintenance at noon\"");
        }

        [Fact]
        public void HarmlessMistake_EmptyChatLineOrBoardTextIsNotSent()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            SignInAgain();
            int asked = Requests.Count;
            Say("");
            Assert.Empty(Server.State.WorldChat);

            VisitFirstFriend("Bob's room");
            OpenRoomBoard();
            FriendBoardPanel board = Panel<FriendBoardPanel>();
            board.BoardEdit.text = "";
            board.OnSendMsgButtonClicked();
            Frames(20);
            // Neither empty send reached the server.
            Assert.DoesNotContain(Requests, x => x.Contains("chat/worldChat") || x.Contains("homepage/leavemessage"));
            Assert.Empty(bob.Board);
        }

        [Fact]
        public void Job7And9_SelectAFriendAndChatWithThem()
        {
            GameServer.Player bob = NewPlayer("Bob");
            string bobPath = DataPath;
            GameServer.Player alice = NewPlayer("Alice");
            BeFriends(alice, bob);
            SignInAgain();

            // Sending "" opens the chat without sending anything.
            ChatPanel chat = Say("");
            // One switch moves from world to friend channel; two switches reach the guild channel.
            chat.OnButtonSwitchClicked();
            Assert.Equal(eChatChannel.Friend, chat.MyChannel);
            chat.FriendChannel.OnButtonSelectFriendClicked();
            Assert.True(Run(() => Panel<SelectFriendPanel>() != null), Why());
            Frames(5);
            SelectFriendPanel select = Panel<SelectFriendPanel>();
            select.OnButtonConfirmClicked(select.GetComponentsInChildren<GeneralFriendInfo>().First(x => x.InfoData != null && x.PlayerId == bob.PlayerId));
            Assert.Equal(bob.PlayerId, chat.FriendChannel.FriendId);
            Assert.NotNull(Panel<ChatPanel>());
            Say("Hi Bob, shall we play?");
            Shows("MessageText \"Hi Bob, shall we play?\"");

            SignInAgain(bobPath);
            chat = Say("");
            chat.OnButtonSwitchClicked();
            // Bob's row for Alice is flagged new before he opens it.
            Assert.True(Run(() => chat.FriendChannel.GetComponentsInChildren<FriendChatUI>().Any(x => x.InfoData != null && x.New)), Why());
            chat.FriendChannel.GetComponentsInChildren<FriendChatUI>().First(x => x.InfoData != null && x.PlayerId == alice.PlayerId).OnButtonDetailClick();
            Shows("MessageText \"Hi Bob, shall we play?\"");
            Say("Yes!");
            // The conversation is kept on the server in the order sent.
            Assert.Equal(new[] { "Hi Bob, shall we play?", "Yes!" }, bob.ChatWith(alice.PlayerId).Select(x => x.Message));
        }
    
        /// <summary>Taps the talk on until it closes.</summary>
        static void TapTalk()
        {
            Assert.True(Run(() => Panel<TalkPanel>() != null));
            // Next is tapped once per check until the panel closes, up to 600 frames.
            Assert.True(Run(() =>
            {
                TalkPanel talk = Panel<TalkPanel>();
                if (talk != null)
                    talk.NormalUI.OnClickNext();
                return talk == null;
            }, 600));
        }

        [Fact]
        public void Job10_FirstTalkFoundAGuildSearchAndAskToJoin()
        {
            GameServer.Player alice = NewPlayer("Alice");
            alice.EventsDone.Add(1003);
            SignInAgain();

            Object.FindObjectOfType<DockPanel>().OnButtonGuildClcked();
            TapTalk();
            Assert.True(Run(() => Panel<GuildWelcomePanel>() != null), Why());
            Panel<GuildCreatePage>().OnButtonCreateClicked();
            GuildCreatePanel create = Panel<GuildCreatePanel>();
            create.PlayerEnterText.text = "Cats";
            // The icons are counted across the whole panel, so index 2 gives FlagType 2 and index
            // 6 gives FlagColor 1, as asserted below.
            create.OnButtonFlagClicked(create.GetComponentsInChildren<GuildFlagIcon>()[2]);
            create.OnButtonColorClicked(create.GetComponentsInChildren<GuildFlagIcon>()[6]);
            create.OnButtonCreateClicked();
            Assert.True(Run(() => Panel<GuildHomePanel>() != null), Why());
            Shows("MemberPrefab(Clone) \"Alice Leader, donated 0 (id " + alice.PlayerId + ")\"");
            Assert.Equal("Cats", alice.Guild.Name);
            Assert.Equal(new[] { 2, 1 }, new[] { alice.Guild.FlagType, alice.Guild.FlagColor });
            // Founding the guild costs 50 crystals.
            Assert.Equal(GameServer.Player.StartCrystal - 50, alice.Crystal);

            GameServer.Player bob = NewPlayer("Bob");
            bob.EventsDone.Add(1003);
            SignInAgain();
            Object.FindObjectOfType<DockPanel>().OnButtonGuildClcked();
            TapTalk();
            GuildWelcomePanel welcome = Panel<GuildWelcomePanel>();
            Assert.NotNull(welcome);
            welcome.SetDefaultPage((int)GuildWelcomePanel.eGuildWelcomePage.Search);
            // The search page lists the guild before any search, with 1 of 20 members.
            Shows("\"No." + alice.Guild.Id + " Cats, leader Alice, 1/20\"");
            // A lowercase part of the name is enough to find "Cats".
            welcome.InputSearch.text = "cat";
            welcome.OnButtonSearchClicked();
            welcome.OnButtonRegisterClicked(alice.Guild.Id);
            Shows("\"No." + alice.Guild.Id + " Cats, leader Alice, 1/20 (asked to join)\"");
            Assert.Contains(bob, alice.Guild.Applicants);
        }
    
        /// <summary>A guild of these players on the server, the first its leader (for the jobs inside a guild).</summary>
        static GameServer.Guild Guild(string inName, params GameServer.Player[] inMembers)
        {
            // Ids come from the shared LastId counter, so each guild made in a run gets a new id.
            GameServer.Guild guild = new GameServer.Guild { Id = ++GameServer.Guild.LastId, Name = inName, Created = System.DateTime.UtcNow };
            foreach (GameServer.Player member in inMembers)
            {
                guild.Members.Add(member);
                member.Guild = guild;
                // The first member given becomes leader and the others members.
                member.GuildRank = guild.Members.Count == 1 ? GameServer.Server.GuildLeader : GameServer.Server.GuildMember;
                member.EventsDone.Add(1003);
            }
            // The founding news entry shows later as "Alice founded the guild Cats.".
            guild.AddNews(GameServer.Server.NewsCreate, guild.Created, inMembers[0].Name);
            return guild;
        }

        /// <summary>Opens the guild home from the dock on inPage.</summary>
        static GuildHomePanel OpenGuild(GuildHomePanel.eGuildHomePage inPage)
        {
            Object.FindObjectOfType<DockPanel>().OnButtonGuildClcked();
            Assert.True(Run(() => Panel<GuildHomePanel>() != null));
            Frames(5);
            GuildHomePanel home = Panel<GuildHomePanel>();
            home.SetDefaultPage((int)inPage);
            return home;
        }

        [Fact]
        public void Job11_AnswerRequestsSetLevelsKickResignAndLeave()
        {
            GameServer.Player bob = NewPlayer("Bob");
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player dave = NewPlayer("Dave");
            GameServer.Player alice = NewPlayer("Alice");
            GameServer.Guild cats = Guild("Cats", alice);
            foreach (GameServer.Player asker in new[] { bob, carol, dave })
            {
                cats.Applicants.Add(asker);
                // An application is kept on both the guild and the applicant.
                asker.GuildApply = cats;
            }
            SignInAgain();

            GuildHomePanel home = OpenGuild(GuildHomePanel.eGuildHomePage.Join);
            Shows("RegisterPrefab(Clone) \"Carol Lv.1 (id " + carol.PlayerId + ")\"");
            home.JoinPage.OnButtonAgreeClicked(bob.PlayerId);
            home.JoinPage.OnButtonAgreeClicked(dave.PlayerId);
            home.JoinPage.OnButtonRefuseClicked(carol.PlayerId);
            Gone("\"Carol Lv.1");
            // Agreed and refused asks both leave the applicant list.
            Assert.Empty(cats.Applicants);

            home.SetDefaultPage((int)GuildHomePanel.eGuildHomePage.Member);
            Shows("\"Bob Member, donated 0 (id " + bob.PlayerId + ")\"");
            home.MemberPage.OnButtonClassClicked(bob.PlayerId, (int)eGuildMemberClass.ViceLeader);
            Shows("\"Bob Vice leader, donated 0 (id " + bob.PlayerId + ")\"");
            home.MemberPage.OnButtonKickClicked(dave.PlayerId);
            Confirm();
            Gone("\"Dave Member");
            Assert.Null(dave.Guild);
            // Resigning makes Bob leader and Alice a plain member, which lets her leave.
            home.MemberPage.OnButtonResignClicked(bob.PlayerId);
            Confirm();
            Shows("\"Alice Member, donated 0 (id " + alice.PlayerId + ")\"");
            Shows("\"Bob Leader, donated 0 (id " + bob.PlayerId + ")\"");
            home.MemberPage.OnButtonLeaveClicked();
            Confirm();
            Assert.True(Run(() => Panel<GuildHomePanel>() == null), Why());
            Assert.Null(alice.Guild);
            // The guild remains with Bob as its only member.
            Assert.Equal(new[] { bob }, cats.Members);
            Assert.False(ManagerSave.Player.GuildInfo.HaveGuild);
        }
    
        [Fact]
        public void Job12_NewsAnnouncementAndGuildChat()
        {
            GameServer.Player bob = NewPlayer("Bob");
            string bobPath = DataPath;
            GameServer.Player alice = NewPlayer("Alice");
            GameServer.Guild cats = Guild("Cats", alice, bob);
            SignInAgain();

            GuildHomePanel home = OpenGuild(GuildHomePanel.eGuildHomePage.Info);
            Shows("AnnounceText \"Welcome to our guild!\"");
            home.InfoPage.OnNewsClicked();
            // The news text ends in a newline, which the screen print shows escaped.
            Shows("NewsText \"Alice founded the guild Cats.\\n\"");
            home.InfoPage.OnEditorAnnounceClicked();
            EditorAnnouncePanel editor = Panel<EditorAnnouncePanel>();
            editor.AnnounceText.text = "Meet at noon";
            editor.OnButtonOkClicked();
            Shows("AnnounceText \"Meet at noon\"");
            Assert.Equal("Meet at noon", cats.Announce);

            home.SetDefaultPage((int)GuildHomePanel.eGuildHomePage.Member);
            GuildChatPage chatPage = home.MemberPage.ChatPage;
            chatPage.InputUI.text = "Hello cats";
            chatPage.OnButtonSendClicked();
            Shows("MessageText \"Hello cats\"");

            SignInAgain(bobPath);
            ChatPanel chat = Say("");
            chat.OnButtonSwitchClicked();
            chat.OnButtonSwitchClicked();
            Assert.Equal(eChatChannel.Guild, chat.MyChannel);
            Shows("MessageText \"Hello cats\"");
            Shows("MessageText \"Alice founded the guild Cats.\"");
            Say("Hi Alice");
            // Guild chat lines are also stored as guild news, with the message in Parms[2].
            Assert.True(Run(() => cats.News.Exists(x => x.Parms[2] == "Hi Alice")), Why());
        }

        [Fact]
        public void Job13_ResearchDonationsAndDailyReward()
        {
            GameServer.Player alice = NewPlayer("Alice");
            GameServer.Guild cats = Guild("Cats", alice);
            SignInAgain();

            GuildHomePanel home = OpenGuild(GuildHomePanel.eGuildHomePage.Item);
            Shows("ProductPrefab(Clone) \"No.1 Bone Toy Lv.1 (0 points)\"");
            Shows("TextToday \"Today's reward is ready.\"");
            // Choice 1 for product 1 costs 100 coins and adds 10 points to the product and to
            // Alice's donation.
            home.ItemPage.OnButtonInvestClicked(1, 1);
            Shows("ProductPrefab(Clone) \"No.1 Bone Toy Lv.1 (10 points)\"");
            Assert.Equal(GameServer.Player.StartCoin - 100, alice.Coin);
            Assert.Equal(10, alice.GuildDonation);

            home.ItemPage.OnButtonInvestClicked(1, 2);
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            // Choice 2 asks first, and nothing changes before the box is answered.
            Assert.Equal(10, cats.ProductExp(1));
            Panel<MessageBox>().OnButtonConfirmClicked();

            home.ItemPage.OnButtonRewardClicked();
            Assert.True(Run(() => Panel<RewardPanel>() != null), Why());
            Assert.Equal(1, alice.Holds(GameServer.OwnerKind.Item, 30001));
            // Once taken, the daily reward is no longer offered on the client.
            Assert.False(ManagerSave.Player.GuildInfo.CanGetReward);
            Shows("TextToday \"Today's reward is taken.\"");
        }
    }
}
