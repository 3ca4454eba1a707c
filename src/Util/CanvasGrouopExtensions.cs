using DG.Tweening;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Fading a CanvasGroup in and out.
    /// </summary>
    public static class CanvasGrouopExtensions
    {
        /// <summary>
        /// Fades the group from its current alpha to 1 over inDuration seconds, after inDelay.
        /// </summary>
        public static Tweener FadeIn(this CanvasGroup inGroup, float inDuration, float inDelay = 0f)
        {
            return Fade(inGroup, 1f, inDuration, inDelay);
        }

        /// <summary>
        /// Fades the group from its current alpha to 0 over inDuration seconds, after inDelay.
        /// </summary>
        public static Tweener FadeOut(this CanvasGroup inGroup, float inDuration, float inDelay = 0f)
        {
            return Fade(inGroup, 0f, inDuration, inDelay);
        }

        private static Tweener Fade(CanvasGroup inGroup, float inAlpha, float inDuration, float inDelay)
        {
            if (inGroup == null)
            {
                return null;
            }
            DOTween.Kill(inGroup);
            return inGroup.DOFade(inAlpha, inDuration).SetDelay(inDelay);
        }
    }
}
