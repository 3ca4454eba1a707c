/*
 * Controls a target marker. Show fades it through a CanvasGroupFade, while SetActive toggles the
 * target object and plays or pauses its scale, rotate and box-fade tweens together. SetTweenScale
 * sizes the scale pulse to the target, and each method does nothing for components left
 * unassigned.
 */
using UnityEngine;

using DG.Tweening;
using UGui;

namespace ZalviMex
{
    /// <summary>
    /// 指定攻擊目標的UI指標
    /// </summary>
    public class TargetSignHUD : MonoBehaviour
    {
        //底層
        public GameObject TargetObject;
        public UnityEngine.UI.Image ImageTarget;
        public UnityEngine.UI.Image ImageBase;

        //選擇框
        public UnityEngine.UI.Image ImageBox;

        //大小伸縮動畫
        public DOTweenAnimation ScaleTween;

        //底層參考
        public DOTweenAnimation BaseRotateTween;

        //外框閃爍動畫
        public DOTweenAnimation BoxLoopFadeTween;

        /// <summary>
        /// Show does nothing when this is unassigned.
        /// </summary>
        public CanvasGroupFade GroupFade;

        private Tweener TargetFadeTween;
        private Tweener BaseFadeTween;
        private Tweener BoxFadeTween;

        public float Duration = 1f;

        public void Show(bool bShow)
        {
            if (GroupFade == null)
            {
                return;
            }

            if (bShow)
            {
                GroupFade.Show();
            }

            else
            {
                GroupFade.Hide();
            }
        }

        /// <summary>
        /// 全部開關
        /// </summary>
        public void SetActive(bool bActive)
        {
            if (TargetObject != null)
            {
                TargetObject.SetActive(bActive);
            }

            // Pausing rather than stopping lets the tweens resume from where they were when the
            // marker is shown again.
            if (bActive)
            {
                if (ScaleTween != null)
                {
                    ScaleTween.DOPlay();
                }

                if (BaseRotateTween != null)
                {
                    BaseRotateTween.DOPlay();
                }

                if (BoxLoopFadeTween != null)
                {
                    BoxLoopFadeTween.DOPlay();
                }
            }
            else
            {
                if (ScaleTween != null)
                {
                    ScaleTween.DOPause();
                }

                if (BaseRotateTween != null)
                {
                    BaseRotateTween.DOPause();
                }

                if (BoxLoopFadeTween != null)
                {
                    BoxLoopFadeTween.DOPause();
                }
            }
        }


        /// <summary>
        /// 依據目標Size調整效果
        /// </summary>
        public void SetTweenScale(Vector3 inScale)
        {
            if (ScaleTween != null)
            {
                // The base scale is set on the tween's own transform, and the pulse ends 10%
                // larger. For example, an inScale of (2,2,2) gives an endValueFloat of 2.2, using
                // only the x component.
                ScaleTween.transform.localScale = inScale;
                ScaleTween.endValueFloat = (inScale * 1.1f).x;
            }
        }
    }
}
