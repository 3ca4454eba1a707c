// Stand-in for DOTween Pro's animation components: a tween set up on the object (move, scale or fade), made in Awake,
// played by DOPlay/DORestart/DOPlayForward, run back to its start by DOPlayBackwards and paused by DOPause.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }

    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        [System.NonSerialized] public Tween tween;

        public abstract void DOPlay();

        public abstract void DOPause();

        public abstract void DORestart();

        /// <summary>fromHere: the tween starts again from the target's current value rather than from its first start.</summary>
        public abstract void DORestart(bool fromHere);

        public abstract void DOPlayForward();

        public abstract void DOPlayBackwards();
    }

    public class DOTweenAnimation : ABSAnimationComponent
    {
        public DOTweenAnimationType animationType;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;

        void Awake()
        {
            Transform t = transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: tween = t.DOMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: tween = t.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Scale: tween = t.DOScale(endValueV3, duration); break;
                case DOTweenAnimationType.Fade:
                    CanvasGroup group = GetComponent<CanvasGroup>();
                    Graphic graphic = GetComponent<Graphic>();
                    if (group != null) tween = group.DOFade(endValueFloat, duration);
                    else if (graphic != null) tween = graphic.DOFade(endValueFloat, duration);
                    break;
            }
            if (tween == null) return;
            tween.SetEase(easeType).SetLoops(loops, loopType).SetDelay(delay).SetAutoKill(autoKill);
            if (isRelative) tween.SetRelative();
            if (!autoPlay) tween.Pause();
        }

        public override void DOPlay() { if (tween != null && tween.active && !tween.completed) tween.playing = true; }

        public override void DOPause() { if (tween != null) tween.Pause(); }

        public override void DORestart() { DORestart(false); }

        public override void DORestart(bool fromHere)
        {
            if (tween == null) return;
            if (fromHere) tween.started = false;   // the start value is read again at startup
            tween.Restart();
        }

        public override void DOPlayForward() { if (tween != null) tween.PlayForward(); }

        /// <summary>Puts the tween back at its start, paused.</summary>
        public void DORewind() { if (tween != null) tween.Rewind(); }

        public override void DOPlayBackwards() { if (tween != null) tween.PlayBackwards(); }
    }
}
