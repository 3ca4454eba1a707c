using UnityEngine.SceneManagement;

namespace Util
{
    public static class SceneHelper
    {
        public static string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }
    }
}
