using UnityEngine.SceneManagement;

namespace Util
{
    public static class SceneHelper
    {
        public static string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Whether the active scene is inScene, by the scene names that ManagerMain loads
        /// ("ts" + the scene's name, as in ManagerMain's list, while no ManagerMain exists yet).
        /// </summary>
        public static bool CheckScene(E_Scene inScene)
        {
            string sceneName = ManagerMain.GameMain != null ? ManagerMain.GameMain.GetSceneName(inScene) : "ts" + inScene;
            return GetActiveSceneName() == sceneName;
        }

        /// <summary>
        /// Whether the active scene's name contains inText (test scenes carry "Test" in the name).
        /// </summary>
        public static bool CheckSceneContains(string inText)
        {
            string name = GetActiveSceneName();
            return name != null && name.Contains(inText);
        }
    }
}
