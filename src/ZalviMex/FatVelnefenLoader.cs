using UnityEngine;
using ZalviMex;

namespace ZalviMex
{
    /// <summary>
    /// Applies the alternate look when this character's skeleton starts, and again whenever
    /// TryLoadFatVelnefen is called.
    /// </summary>
    public class FatVelnefenLoader : MonoBehaviour 
    {
        private SkeletonAnimation SkAnim;

        private void OnDestroy()
        {
            SkAnim = null;
        }

        private void Start ()
        {
            if (SkAnim == null)
            {
                // Assumes the SkeletonAnimation sits on the same object as this component.
                SkAnim = this.GetComponent<SkeletonAnimation>();
            }

            TryLoadFatVelnefen();
        }

        public void TryLoadFatVelnefen()
        {
            FatVelnefenProgram inst = Util.FrameworkManager.GetFramework<FatVelnefenProgram>();
            if (inst != null)
            {
                inst.ProcessFatVelnefen(SkAnim);
            }
        }
    }
}
