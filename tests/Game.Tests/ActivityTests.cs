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
            string message = box.TextMessage.text;
            box.OnButtonConfirmClicked();
            Frames(10);
            return message;
        }

        /// <summary>Waits for the reward panel to show its reward (closing the reveal of a pet in it) and closes it.</summary>
        void TakeReward()
        {
            Assert.True(Run(() =>
            {
                if (Panel<ZalviMex.PetIsComing>() != null && Panel<ZalviMex.PetIsComing>().ButtonClose.gameObject.activeSelf)
                    Panel<ZalviMex.PetIsComing>().OnClickContinue();
                else if (Panel<CharacterDetailPanel>() != null)
                    Panel<CharacterDetailPanel>().OnButtonCloseClicked();
                return Panel<RewardPanel>() != null && Panel<RewardPanel>().ButtonConfirm.gameObject.activeSelf;
            }, 600), Why());
            Panel<RewardPanel>().OnButtonConfirmClicked();
            Frames(10);
        }

        /// <summary>Checks that the screen print shows the text inText.</summary>
        void Shows(string inText)
        {
            Assert.True(Screen.Contains("\"" + inText + "\""), "not on screen: " + inText + "\n" + Why());
        }

        static GeneralMailInfo Mail(string inTitle)
        {
            return UnityEngine.Object.FindObjectsOfType<GeneralMailInfo>().First(x => x.gameObject.activeInHierarchy && x.MailTitleText.text == inTitle);
        }

        [Fact]
        public void MailboxListsTheGamesMailsTakesOneAndAllAndDeletesOne()
        {
            GameServer.Player momo = NewPlayer("Momo");
            string momoPath = DataPath;
            // A friend uses Momo's invitation code: Momo gets a reward by mail.
            NewPlayer("Bobo");
            Panel<DockPanel>().OnButtonOptionSettingClicked();
            CanvasControl.Instance.ShowPanel<ExchangePanel>(ExchangePanel.Name);
            Panel<ExchangePanel>().InputFc.text = momo.FriendCode;
            Panel<ExchangePanel>().OnButtonFcClicked();
            TakeReward();

            SignInAgain(momoPath);
            int crystal = Me.Crystal;
            Panel<DockPanel>().OnButtonMailboxClicked();
            Assert.True(Run(() => Panel<MailBoxPanel>() != null && Panel<MailBoxPanel>().MailInfos.Count == 3), Why());
            Shows("Welcome home!");
            Shows("Login reward");
            Shows("Bobo used your invitation code. Thank you!");

            // Take one: the invitation's crystals.
            Mail("Invitation used").OnButtonGotMailClicked();
            TakeReward();
            Assert.Equal(crystal + GameServer.Server.InvitationCrystal, Me.Crystal);
            Assert.Equal(crystal + GameServer.Server.InvitationCrystal, ManagerSave.Player.PlayerCrystal);
            Assert.Equal(2, Panel<MailBoxPanel>().MailInfos.Count);

            // Open the letter and delete it.
            Mail("Welcome home!").OnButtonGotMailClicked();
            Shows("From: Pet Town");
            Panel<MailBoxPanel>().OnButtonMailDelClicked();
            Assert.Equal("The mail was deleted.", Confirm());
            Assert.Single(Panel<MailBoxPanel>().MailInfos);
            Assert.DoesNotContain(Me.Mails, x => x.Title == "Welcome home!");

            // Take all: the login reward, a pet.
            Panel<MailBoxPanel>().OnButtonTakeAllMailClicked();
            TakeReward();
            Assert.Empty(Me.Mails);
            Assert.NotNull(ManagerSave.Player.FindCharacter(11002));
            Assert.Null(Panel<MailBoxPanel>());
        }
    }
}
