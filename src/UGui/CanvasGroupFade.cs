/*
 * Fades a CanvasGroup in with a DOTween alpha tween when Show is called, then fades it out after
 * AudoHideTime seconds; Hide sets the alpha to zero with no fade.
 */
using DG.Tweening;
using UnityEngine;

namespace UGui
{
    public class CanvasGroupFade : MonoBehaviour
    {
        public CanvasGroup MyCg;
        public Ease EaseMode = Ease.OutSine;
        public float FadeDuration = 0.2f;
        public float AudoHideTime = 3f;

        public void Show()
        {
            // Cancels any pending AutoHide, so calling Show again restarts the AudoHideTime
            // countdown.
            CancelInvoke();
            if (MyCg != null)
            {
                MyCg.DOFade(1, FadeDuration).SetEase(EaseMode);
            }
            Invoke("AutoHide", AudoHideTime);
        }

        void AutoHide()
        {
            if (MyCg != null)
            {
                MyCg.DOFade(0, FadeDuration).SetEase(EaseMode);
            }
        }

        public void Hide()
        {
            if (MyCg != null)
            {
                MyCg.DOFade(0, 0).SetEase(EaseMode);
            }
        }


    }
}
