using System;
using System.Collections.Concurrent;
using System.IO;
using UGui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game as the host starts it, against the server stand-in started in-process on a free
    /// loopback port: boot, a new account through the sign-in screens, a second start, and the
    /// frame stepping that job tests drive handlers with. Each account is one data folder.
    /// </summary>
    public class Session : IDisposable
    {
        public readonly GameServer.Server Server = new GameServer.Server();
        /// <summary>Each request the server answered or refused, in order.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        /// <summary>The data folder (PlayerPrefs) of the account that last booted.</summary>
        public string DataPath { get; private set; }

        public Session()
        {
            Server.Log = Requests.Enqueue;
            Server.Start(0);
        }

        public void Dispose()
        {
            Server.Stop();
            EngineHost.Reset();
        }

        /// <summary>Steps frames until inUntil holds (at most inFrames); says whether it holds.</summary>
        public static bool Run(Func<bool> inUntil, int inFrames = 5000)
        {
            for (int i = 0; i < inFrames && !inUntil(); i++)
            {
                EngineHost.Step();
                System.Threading.Thread.Sleep(1);
            }
            return inUntil();
        }

        /// <summary>Steps inFrames frames.</summary>
        public static void Frames(int inFrames)
        {
            Run(() => false, inFrames);
        }

        /// <summary>Starts the program on the account of inDataPath (a fresh folder when null), until the sign-in screen has its config.</summary>
        public ManagerSignIn Boot(string inDataPath = null)
        {
            EngineHost.Reset();
            // A new start of the program: the game data is read again before sign-in goes on, and
            // no message is read yet.
            ManagerData.IsReady = false;
            ManagerData.dMessageList = new System.Collections.Generic.Dictionary<string, baseLocalMessage>();
            DataPath = inDataPath ?? Path.Combine(Path.GetTempPath(), "game-session-" + Guid.NewGuid().ToString("N"));
            EngineHost.PersistentDataPath = DataPath;
            EngineHost.ResourcesPath = null;
            // As in a new process: the despatches are fetched again.
            DespatchPanel.DespatchRefreshTime = default(DateTime);
            AnnouncePanel.IsShowAnnouncePanel = false;
            Scenes.Register(Server.Address);
            Scenes.Start();
            Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<SignInEntry>() is SignInEntry entry && entry.IsLoginConfigFinished), Why());
            return UnityEngine.Object.FindObjectOfType<ManagerSignIn>();
        }

        /// <summary>True on the home screen once MainGameEntry runs.</summary>
        public static bool AtHome()
        {
            return SceneManager.GetActiveScene().name == "tsMainGame" && MainGameBasePanel.Instance != null
                && UnityEngine.Object.FindObjectOfType<ZalviMex.MainGameEntry>() != null;
        }

        /// <summary>A new account (a fresh data folder) names its team inName and reaches the home screen; returns its player on the server.</summary>
        public GameServer.Player NewPlayer(string inName)
        {
            ManagerSignIn signIn = Boot();
            signIn.OnButtonZalvaliaClicked();
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf), Why());
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(() => Panel<CreateNickNamePanel>() != null), Why());
            CreateNickNamePanel panel = Panel<CreateNickNamePanel>();
            panel.OnButtonRandomPickClicked();
            panel.InputFieldTeam.text = inName;
            panel.OnButtonConfirmClicked();
            Assert.True(Run(AtHome), Why());
            Frames(120);
            return Me;
        }

        /// <summary>Starts the program again on the account of inDataPath (the last one when null) and signs straight in to the home screen.</summary>
        public GameServer.Player SignInAgain(string inDataPath = null)
        {
            ManagerSignIn signIn = Boot(inDataPath ?? DataPath);
            Assert.True(Run(() => signIn.TapToStartButton.gameObject.activeSelf), Why());
            signIn.OnButtonTapToStartClicked();
            Assert.True(Run(AtHome), Why());
            Frames(120);
            return Me;
        }

        /// <summary>The signed-in player's record on the server.</summary>
        public GameServer.Player Me
        {
            get { return Server.State.FindPlayer(ManagerSave.Player.PlayerID); }
        }

        /// <summary>The active component of this type (an open panel); null when there is none.</summary>
        public static T Panel<T>() where T : Component
        {
            foreach (T found in UnityEngine.Object.FindObjectsOfType<T>())
            {
                if (found.gameObject.activeInHierarchy)
                    return found;
            }
            return null;
        }

        /// <summary>The screen print (the active objects with their texts).</summary>
        public static string Screen
        {
            get { return EngineHost.DumpHierarchy(); }
        }

        /// <summary>What a failed check shows: the requests, the exceptions the engine caught and the screen.</summary>
        public string Why()
        {
            return string.Join("\n", Requests) + "\n" + string.Join("\n", EngineHost.Exceptions) + "\n" + EngineHost.DumpHierarchy();
        }
    }
}
