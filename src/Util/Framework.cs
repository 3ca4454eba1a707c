using UnityEngine;

namespace Util
{
    /// <summary>
    /// Base type for subsystems created and looked up by FrameworkManager.
    /// </summary>
    public abstract class Framework : MonoBehaviour
    {
    }
}
