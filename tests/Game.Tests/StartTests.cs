using System;
using System.IO;
using UGui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start job, booted as the host boots it, against the server stand-in on loopback.</summary>
    public class StartTests : IDisposable
    {
        readonly GameServer.Server _server = new GameServer.Server();
        readonly string _data = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));

        readonly System.Collections.Concurrent.ConcurrentQueue<string> _requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public StartTests() { _server.Log = _requests.Enqueue; _server.Start(0); }

        public void Dispose() { _server.Stop(); EngineHost.Reset(); }

        static bool Run(Func<bool> inUntil, int inFrames = 5000)
        {
            for (int i = 0; i < inFrames && !inUntil(); i++)
            {
                EngineHost.Step();
                System.Threading.Thread.Sleep(1);
            }
            return inUntil();
        }

        ManagerSignIn Boot()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = _data;
            EngineHost.ResourcesPath = null;
            Scenes.Register(_server.Address);
            Scenes.Start();
            Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<SignInEntry>() is SignInEntry entry && entry.IsLoginConfigFinished));
            return UnityEngine.Object.FindObjectOfType<ManagerSignIn>();
        }

        static bool AtHome()
        {
            return SceneManager.GetActiveScene().name == "tsMainGame" && MainGameBasePanel.Instance != null;
        }

        static CreateNickNamePanel NamePanel()
        {
            CreateNickNamePanel panel = UnityEngine.Object.FindObjectOfType<CreateNickNamePanel>();
            return panel != null && panel.isActiveAndEnabled ? panel : null;
        }

        [Fact]
        public void NewAccountNamesItsTeamReachesHomeAndSignsStraightInNextTime()
        {
            ManagerSignIn signIn = Boot();
            signIn.OnButtonZalvaliaClicked();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf));
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => NamePanel() != null));

            CreateNickNamePanel panel = NamePanel();
            panel.OnButtonRandomPickClicked();
            panel.InputFieldTeam.text = "";
            panel.OnButtonConfirmClicked();
            Run(() => false, 60);
            Assert.DoesNotContain(_requests, r => r.Contains("Login_Create"));
            MessageBox refusal = CanvasControl.Instance.FindPanel<MessageBox>();
            Assert.NotNull(refusal);
            refusal.OnButtonConfirmClicked();

            panel.InputFieldTeam.text = "Momo";
            panel.OnButtonConfirmClicked();
            Assert.True(Run(AtHome), string.Join("\n", _requests) + "\n" + string.Join("\n", EngineHost.Exceptions) + "\n" + EngineHost.DumpHierarchy());
            Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<ZalviMex.MainGameEntry>() != null, 30));
            Run(() => false, 120);
            string screen = EngineHost.DumpHierarchy();
            Assert.Contains("\"Momo\"", screen);
            Assert.Contains("\"" + GameServer.Player.StartCoin.ToString("N0") + "\"", screen);
            Assert.Contains("\"" + GameServer.Player.StartCrystal.ToString("N0") + "\"", screen);

            signIn = Boot();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf));
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(AtHome));
            Assert.Null(NamePanel());
            Assert.Equal("Momo", ManagerSave.Player.PlayerName);
        }
    }
}
