// Stand-in for Unity's Time, Application (platform Android; Quit asks the host to stop), Screen, Debug and SortingLayer: simulated clock, fixed screen, log to the console.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float frameTime)
        {
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Android: the branch the game takes on its main platform (and in the Windows editor).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>No browser or store app here: the address is only logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>Asks the host to stop its frame loop (EngineHost.QuitRequested).</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }

        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class SortingLayer
    {
        // Layers are not configured here: each name gets a stable id of its own ("Default" is 0).
        static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> { "Default" };

        public static int NameToID(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }

        internal static string IDToName(int id) { return id >= 0 && id < names.Count ? names[id] : ""; }
    }
}
