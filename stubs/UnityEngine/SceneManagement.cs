// Stand-in for UnityEngine.SceneManagement: scenes are not files here; the host registers a builder per scene name
// (EngineHost.RegisterScene) and LoadScene/LoadSceneAsync run it at the start of the next frame, after destroying the old
// scene's objects (an async load's operation is done once the new scene is built).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        /// <summary>A scene is built in one go here, so the active scene is loaded once it has a name.</summary>
        public bool isLoaded { get { return !string.IsNullOrEmpty(name); } }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "", pending;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static void LoadScene(string sceneName) { Request(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Request(sceneName, op);
            return op;
        }

        // A newer request replaces one that has not run yet (its operation is left unfinished).
        static void Request(string sceneName, AsyncOperation op)
        {
            pending = sceneName;
            pendingOperation = op;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation op = pendingOperation;
            pending = null;
            pendingOperation = null;
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.DestroyScene();
            active = name;
            build();
            if (op != null)
            {
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void Reset() { active = ""; pending = null; pendingOperation = null; }
    }
}
