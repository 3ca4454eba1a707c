using System.Linq;
using UGui;
using UnityEngine;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>The jobs of friends, chat and the guild (issue 13), played by several accounts on one server stand-in.</summary>
    public class SocialTests : Session
    {
        /// <summary>Makes the two players friends on the server (for jobs that start from friends).</summary>
        static void BeFriends(GameServer.Player inA, GameServer.Player inB)
        {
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
            panel.SetDefaultPage((int)inPage);
            Frames(20);
            return panel;
        }

        /// <summary>Waits until the screen print shows inText.</summary>
        void Shows(string inText)
        {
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
            SignInAgain();

            OpenFriends(FriendInfoPanel.eFriendInfoPage.MyFriend);
            Shows("TextPlayerName \"Bob\"");
            Shows("TextPlayerName \"Carol\"");

            FriendInfoUI carolRow = Object.FindObjectsOfType<FriendInfoUI>().First(x => x.InfoData != null && x.PlayerId == carol.PlayerId);
            carolRow.OnButtonDeleteClick();
            Confirm();
            Gone("\"Carol\"");
            Shows("TextPlayerName \"Bob\"");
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
            Assert.DoesNotContain("TextPlayerName \"Alice\"", Screen);

            Object.FindObjectsOfType<FriendSearchUI>().First(x => x.InfoData != null && x.PlayerId == dave.PlayerId).OnButtonDetailClick();
            Assert.True(Run(() => dave.FriendAsks.Contains(bob.PlayerId)), Why());
            Frames(10);
            Shows("TextInvite \"Invited\"");
        }

        [Fact]
        public void Job3_AcceptOneRefuseOneAndTheOtherSeesIt()
        {
            GameServer.Player bob = NewPlayer("Bob");
            string bobPath = DataPath;
            GameServer.Player carol = NewPlayer("Carol");
            GameServer.Player alice = NewPlayer("Alice");
            string alicePath = DataPath;
            alice.FriendAsks.Add(bob.PlayerId);
            alice.FriendAsks.Add(carol.PlayerId);
            SignInAgain(alicePath);

            OpenFriends(FriendInfoPanel.eFriendInfoPage.NoticeFriend);
            Shows("TextInviteCount \"2/20\"");
            FriendNotienUI[] rows = Object.FindObjectsOfType<FriendNotienUI>().Where(x => x.InfoData != null).ToArray();
            rows.First(x => x.PlayerId == bob.PlayerId).OnButtonDetailClick();
            Assert.True(Run(() => alice.Friends.Contains(bob.PlayerId)), Why());
            rows.First(x => x.PlayerId == carol.PlayerId).OnButtonDeleteClick();
            Assert.True(Run(() => alice.FriendAsks.Count == 0), Why());
            Frames(10);
            Shows("TextInviteCount \"0/20\"");
            Assert.DoesNotContain(carol.PlayerId, alice.Friends);

            SignInAgain(bobPath);
            OpenFriends(FriendInfoPanel.eFriendInfoPage.MyFriend);
            Shows("TextPlayerName \"Alice\"");
        }
    }
}
