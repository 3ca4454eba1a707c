using System.Collections;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Coroutines that wait for an animation to finish.
    /// </summary>
    public static class AnimatorHelper
    {
        /// <summary>
        /// Waits a frame for the state just started to take effect, then until the animator's
        /// current state has played to its end. Returns at once for a missing animator.
        /// </summary>
        public static IEnumerator WaitAnimationEnd(Animator inAnimator, int inLayer = 0)
        {
            if (inAnimator == null)
            {
                yield break;
            }
            yield return null;
            while (inAnimator != null && (inAnimator.IsInTransition(inLayer) || inAnimator.GetCurrentAnimatorStateInfo(inLayer).normalizedTime < 1f))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Plays animation inAnimName once on the character and waits a frame for it to start.
        /// The SkeletonAnimation in use reports no animation lengths or track ends, so there is
        /// no end to wait for beyond that.
        /// </summary>
        public static IEnumerator WaitForSkeletionPlay(SkeletonAnimation inSkeleton, string inAnimName)
        {
            if (inSkeleton == null)
            {
                yield break;
            }
            inSkeleton.PlayAnim(inAnimName, 1f, false);
            yield return null;
        }
    }
}
