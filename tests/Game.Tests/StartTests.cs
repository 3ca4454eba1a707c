using UGui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start job, booted as the host boots it, against the server stand-in on loopback.</summary>
    public class StartTests : Session
    {
        [Fact]
        public void NewAccountNamesItsTeamReachesHomeAndSignsStraightInNextTime()
        {
            // Tap to start is pressed only once its button shows, so the test waits for it first.
            ManagerSignIn signIn = Boot();
            signIn.OnButtonZalvaliaClicked();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf));
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => Panel<CreateNickNamePanel>() != null));

            CreateNickNamePanel panel = Panel<CreateNickNamePanel>();
            panel.OnButtonRandomPickClicked();
            // An empty team name must send no Login_Create request. It shows a message box
            // instead, which has to be closed before the same panel takes another name.
            panel.InputFieldTeam.text = "";
            panel.OnButtonConfirmClicked();
            Frames(60);
            Assert.DoesNotContain(Requests, r => r.Contains("Login_Create"));
            MessageBox refusal = CanvasControl.Instance.FindPanel<MessageBox>();
            Assert.NotNull(refusal);
            refusal.OnButtonConfirmClicked();

            panel.InputFieldTeam.text = "Momo";
            panel.OnButtonConfirmClicked();
            Assert.True(Run(AtHome), Why());
            // These frames let the home screen fill its texts before Screen is read.
            Frames(120);
            string screen = Screen;
            Assert.Contains("\"Momo\"", screen);
            // Coin and crystal show in "N0" format, with group separators and no decimals, so both
            // numbers are matched as the screen writes them.
            Assert.Contains("\"" + GameServer.Player.StartCoin.ToString("N0") + "\"", screen);
            Assert.Contains("\"" + GameServer.Player.StartCrystal.ToString("N0") + "\"", screen);

            // Signing in again on the same save must go past the nickname panel.
            SignInAgain();
            Assert.Null(Panel<CreateNickNamePanel>());
            Assert.Equal("Momo", ManagerSave.Player.PlayerName);
        }

        [Fact]
        public void ASecondNewAccountRefusedATakenNamePicksAnother()
        {
            NewPlayer("Momo");
            ManagerSignIn signIn = Boot();
            signIn.OnButtonZalvaliaClicked();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf));
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => Panel<CreateNickNamePanel>() != null));
            Panel<CreateNickNamePanel>().OnButtonRandomPickClicked();
            Panel<CreateNickNamePanel>().InputFieldTeam.text = "Momo";
            Panel<CreateNickNamePanel>().OnButtonConfirmClicked();
            Assert.True(Run(() => Panel<MessageBox>() != null), Why());
            Assert.Equal("That team name cannot be used.", Panel<MessageBox>().TextMessage.text);
            Panel<MessageBox>().OnButtonConfirmClicked();
            // After the refusal is closed, the account must stay off the home screen until another
            // name is accepted.
            Frames(60);
            Assert.False(AtHome());

            Panel<CreateNickNamePanel>().OnButtonRandomPickClicked();
            Panel<CreateNickNamePanel>().InputFieldTeam.text = "Nana";
            Panel<CreateNickNamePanel>().OnButtonConfirmClicked();
            Assert.True(Run(AtHome), Why());
            Assert.Equal("Nana", ManagerSave.Player.PlayerName);
        }
    }
}
