// Stand-in for UnityEngine.SceneManagement: scenes are not files here; the host registers a builder per scene name
// (EngineHost.RegisterScene) and LoadScene runs it at the start of the next frame, after destroying the old scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "", pending;

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.DestroyScene();
            active = name;
            build();
        }

        internal static void Reset() { active = ""; pending = null; }
    }
}
