/*
 * Runs full-screen cover effects above other panels: a plain colour fade, a fade with a sprite
 * running across the screen, and a pattern wipe driven by a material's cutoff value. Each Play
 * method starts at alpha 0 and stores two one-shot callbacks. The fading callback fires once the
 * screen is covered, and the complete callback fires at the end. A coroutine or Invoke chain
 * sequences the steps and closes the panel when done. Update only advances the wipe while
 * bTransitiing is set, which is from TransitionFadeOut until TransitionComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    /// <summary>
    /// FullScreen Panel
    /// </summary>
    public class FullScreenPanel : BaseUiPanel
    {
        /// <summary>
        /// SetTransitionImage uses the numeric value as an index into PatternList, so the list must
        /// follow this order; a value beyond the list leaves the material's texture unchanged.
        /// </summary>
        public enum eFullScreenPattern
        {
            None = 0,
            Whirlpool,
            BlackParticle,
            TopBottom,
            LeftRightLine,
            Chrysanthemum,
            Max,
        }

        /// <summary>
        /// Passed as its int value to BgColor through UIHelper.SetEnum.
        /// </summary>
        public enum eFullScreenColor
        {
            Black = 0,
            White,
            Red,
            Green,
            Blue,
            Yellow,
        }

        #region define

        public const string Name = "UGuiPrefabs/FullScreenPanel";

        /// <summary>
        /// Shader property names written on TransitionMat.
        /// </summary>
        public static string AttriCutoff = "_Cutoff";
        public static string AttriColor = "_Color";
        public static string AttriPattern = "_TransitionTex";

        #endregion
        #region field
        [Header ("Background")]
        public Image MyImage;
        public EnumColor BgColor;

        [Header("Choko+Velnefen")]
        public RectTransform VelnefenChokoTran;
        public eFullScreenColor VelnefenColor;
        public float VelnefenRunTime = 2.0f;
        public Ease VelnefenRunEase = Ease.InOutQuad;

        [Header("Transition")]
        public Image TransitionImage;
        public Material TransitionMat;
        public List<Texture> PatternList;
        public float TransitionDuration = 0.5f;

        /// <summary>
        /// Alpha that covering fades to: 1, or 0.3 when Play is asked for half alpha.
        /// </summary>
        private float mFadeValue;
        private bool bTransitiing;
        /// <summary>
        /// Wipe cutoff, set to 1 when the wipe starts and lowered toward 0 by Update.
        /// </summary>
        private float mTransValue;

        private System.Action FadeCallback;
        private System.Action CompleteCallback;
        #endregion


        /// <summary>
        /// Releases both callbacks and anything they capture once the panel is destroyed.
        /// </summary>
        void OnDestroy()
        {
            FadeCallback = null;
            CompleteCallback = null;
        }

        /// <summary>
        /// Lowers the cutoff by deltaTime / duration each frame, with a non-positive
        /// TransitionDuration treated as 1 s. Example: 0.5 s at 60 fps lowers it about 0.033 per
        /// frame, reaching 0 after roughly 30 frames; the clamp stops it at 0.
        /// </summary>
        void Update()
        {
            if (!bTransitiing) return;

            var duration = TransitionDuration <= 0.0f ? 1.0f : TransitionDuration;
            mTransValue -= (Time.deltaTime / duration);
            mTransValue = Mathf.Clamp01(mTransValue);
            SetCutoffValue(mTransValue);
        }

        /// <summary>
        /// Moves this panel to the top whenever another panel opens, so the cover stays in front.
        /// </summary>
        public override void AfterOtherPanelShow()
        {
            transform.SetAsLastSibling();
            CanvasControl.Instance.ResortingPanel();
        }

        #region public function: play
        /// <summary>
        /// Play the specified duration, inFading, inComplete, inColor and bHalfAlpha.
        /// </summary>
        public void Play(float duration, System.Action inFading = null, System.Action inComplete = null,
            eFullScreenColor inColor = eFullScreenColor.Black, bool bHalfAlpha = false)
        {
            // Starts fully transparent so the cover tween always begins from nothing.
            SetAlpha(0.0f);
            mFadeValue = bHalfAlpha ? 0.3f : 1.0f;

            // function
            FadeCallback = inFading;
            CompleteCallback = inComplete;

            SetColor(inColor);

            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);

            // Covers over duration, fires the fading callback, uncovers over duration, fires the
            // complete callback and closes: 2 × duration in total.
            StartCoroutine(ProcessFade(duration));
        }

        public void PlayVelnefenChoko(float duration, System.Action inFading = null, System.Action inComplete = null)
        {
            SetAlpha(0.0f);
            // Always covers at full alpha; the run sprite is reset to x = -800 before starting.
            mFadeValue = 1.0f;

            // function
            FadeCallback = inFading;
            CompleteCallback = inComplete;

            // reset choko position
            ResetVelnefenChokoPosition();

            SetColor(VelnefenColor);

            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);

            StartCoroutine(ProcessVelnefenChoko(duration, VelnefenRunTime));
        }

        /// <summary>
        /// Covers over fadeDuration, then TransitionFadeOut swaps in the pattern image, whose wipe
        /// runs for TransitionDuration. The total is fadeDuration + TransitionDuration.
        /// bTransitiing is cleared first so a wipe left over from an earlier call stops advancing.
        /// </summary>
        public void PlayTransition(float fadeDuration, eFullScreenPattern inPattern, System.Action inFading = null, System.Action inComplete = null)
        {
            SetAlpha(0.0f);
            mFadeValue = 1.0f;
            bTransitiing = false;

            SetTransitionImage(inPattern);

            // function
            FadeCallback = inFading;
            CompleteCallback = inComplete;

            ResetBackgroundTransform();
            FadeIn(false, fadeDuration, Ease.Linear);

            // Invoke calls by method name, so TransitionFadeOut must keep that name.
            Invoke("TransitionFadeOut", fadeDuration);

            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);
        }

        private void TransitionFadeOut()
        {
            // The screen is fully covered at this point, so the fading callback can swap scenes
            // unseen.
            NotifyFading();
            UIHelper.SetActive(MyImage, false);
            UIHelper.SetActive(TransitionImage, true);
            bTransitiing = true;                        // Start Transition

            mTransValue = 1.0f;
            SetCutoffValue(mTransValue);
            Invoke("TransitionComplete", TransitionDuration);
        }

        /// <summary>
        /// Transition Completed
        /// </summary>
        private void TransitionComplete()
        {
            // Restores the plain background and hides the pattern image so the next Play starts
            // from the normal state, then notifies and closes.
            bTransitiing = false;
            UIHelper.SetActive(MyImage, true);
            UIHelper.SetActive(TransitionImage, false);
            NotifyComplete();
            ClosePanel();
        }

        /// <summary>
        /// Process the fade.
        /// </summary>
        IEnumerator ProcessFade(float duration)
        {
            FadeIn(false, duration);

            yield return new WaitForSeconds(duration);
            NotifyFading();
            FadeIn(true, duration);

            yield return new WaitForSeconds(duration);
            NotifyComplete();

            // close panel after complete
            ClosePanel();
        }

        /// <summary>
        /// Covers over duration, then shows the sprite and moves it 1700 units right over
        /// velnefenRun. The background waits half the run, then moves during the second half.
        /// Example: with velnefenRun 2, the sprite goes from -800 to 900 over 2 s while the
        /// background waits 1 s and then slides for 1 s.
        /// </summary>
        IEnumerator ProcessVelnefenChoko(float duration, float velnefenRun)
        {
            FadeIn(false, duration);

            yield return new WaitForSeconds(duration);
            NotifyFading();
            ShowVelnefenChoko(true);
            VelnefenChokoRun(velnefenRun, VelnefenRunEase);

            // The background's target x of 1140 is absolute, not relative;
            // ResetBackgroundTransform puts it back at the origin afterwards.
            MoveBackground(1140, velnefenRun / 2f, velnefenRun / 2f);

            yield return new WaitForSeconds(velnefenRun);
            ShowVelnefenChoko(false);

            NotifyComplete();

            // close panel after complete
            ClosePanel();

            ResetBackgroundTransform();
        }
        #endregion

        #region private function
        public void SetColor(eFullScreenColor inColor)
        {
            UIHelper.SetEnum(BgColor, (int)inColor);
        }
				
        /// <summary>
        /// Changes only alpha and keeps the image's RGB.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            Color color = MyImage.color;
            color.a = alpha;
            MyImage.color = color;
        }

        /// <summary>
        /// Returns without change when there is no list, the index is past its end, or no material
        /// is assigned.
        /// </summary>
        private void SetTransitionImage(eFullScreenPattern inType)
        {
            int index = (int)inType;

            if (PatternList == null)
                return;

            if (index >= PatternList.Count)
                return;

            if (TransitionMat != null)
            {
                TransitionMat.SetTexture(AttriPattern, PatternList[index]);
            }
        }

        private void SetCutoffValue(float inValue)
        {
            if (TransitionMat != null)
            {
                TransitionMat.SetFloat(AttriCutoff, inValue);
            }
        }

        /// <summary>
        /// Fades the in.
        /// </summary>
        /// <param name="fadeIn">If set to <c>true</c> fade in.</param>
        /// <param name="duration">Duration.</param>
        private void FadeIn(bool fadeIn, float duration, Ease inEase = Ease.Linear)
        {
            // true tweens alpha to 0 to reveal, false to mFadeValue to cover; a negative duration
            // becomes 0 for an immediate change.
            duration = Mathf.Max(duration, 0.0f);
            DOTween.ToAlpha(() => MyImage.color, x => MyImage.color = x, fadeIn ? 0.0f : mFadeValue, duration
                ).SetEase(inEase);
        }
        #endregion

        #region VelnefenChoko
        private void VelnefenChokoRun(float duration, Ease inEase)
        {
            if (VelnefenChokoTran != null)
            {
                // SetRelative adds 1700 to the current x, so from the reset position of -800 it
                // ends at 900.
                VelnefenChokoTran.DOLocalMoveX(1700.0f, duration).SetRelative().SetEase(inEase);
            }
        }

        private void ShowVelnefenChoko(bool bShow)
        {
            UIHelper.SetActive(VelnefenChokoTran, bShow);
        }

        private void ResetVelnefenChokoPosition()
        {
            if (VelnefenChokoTran == null)
                return;

            var pos = VelnefenChokoTran.localPosition;
            pos.x = -800;
            VelnefenChokoTran.localPosition = pos;
        }
        #endregion

        #region Back Button
        public override void OnBackButtonClicked()
        {
            // FullScreenPanel 不能被BackButton關掉
        }

        #endregion
        #region Background

        /// <summary>
        /// Undoes MoveBackground by returning the image to the local origin.
        /// </summary>
        private void ResetBackgroundTransform()
        {
            if (MyImage == null)
                return;

            MyImage.transform.localPosition = Vector3.zero;
        }

        private void MoveBackground(float moveOffect, float duration, float delay)
        {
            if (MyImage == null)
                return;

            MyImage.transform.DOLocalMoveX(moveOffect, duration).SetEase(Ease.Linear).SetDelay(delay);
        }
        #endregion

        #region Notify to observer
        /// <summary>
        /// Notifies the fading.
        /// </summary>
        private void NotifyFading()
        {
            // Fires at most once per Play: the callback is cleared after running, so a second
            // notification does nothing.
            if (FadeCallback != null)
            {
                FadeCallback();
                FadeCallback = null;
            }
        }

        /// <summary>
        /// Notifies the complete.
        /// </summary>
        private void NotifyComplete()
        {
            if (CompleteCallback != null)
            {
                CompleteCallback();
                CompleteCallback = null;
            }
        }
        #endregion
    }
}
