using UnityEngine;

namespace Util
{
    /// <summary>
    /// Loads from Resources.
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// A new copy of the object at inPath (Resources.Load then Instantiate), so the caller may
        /// change and parent it; null when nothing is there.
        /// </summary>
        public static T Load<T>(string inPath) where T : Object
        {
            T asset = Resources.Load<T>(inPath);
            if (asset == null)
            {
                Debug.LogWarning("Resource not found: " + inPath);
                return null;
            }
            return Object.Instantiate(asset);
        }
    }
}
