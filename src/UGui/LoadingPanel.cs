/*
 * Full-screen loading overlay driven by a LoadingParam. Refresh swaps in the param and restarts
 * ProcessRefresh. That coroutine plays the paw transition through ProcessTransition, then either
 * closes the panel (EnterScene) or hides the map and shows the loading parts the param enables.
 * While tips are on, a looping coroutine swaps tips until Refresh stops all coroutines or the
 * object is deactivated. Separately, callers drive the progress bar: ReSetBar sets the maximum,
 * then UpdateBar advances it, either one step per call or to an absolute progress value.
 */
namespace UGui
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;

    public class LoadingPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/LoadingPanel";
        public const string EnterState = "Enter";
        public const string LeaveState = "Leave";
        public const string BlackState = "Black";
        /// <summary>
        /// State names passed to PawAnimator.Play for each transition kind.
        /// </summary>
        public const string PawEnter = "PawOut";
        public const string PawLeave = "PawIn";
        public const string PawBlack = "PawBlack";
        public const string StringMbs = "{0:.00} MB";
        public const string StringKbs = "{0:.00} KB";
        public const string StringBytes = "{0} Byte";
        /// <summary>
        /// Decimal units for GetSizeFormat: a megabyte is 1,000,000 bytes and a kilobyte is 1,000
        /// bytes, not powers of two.
        /// </summary>
        public const long FileSizeMb = 1000000L;
        public const long FileSizeKb = 1000L;
        public Animator TransitionAnimator;
        public Image ImageLoadingBg;
        public Animator PawAnimator;
        public GameObject CutoutPaw;
        public GameObject TransitionRoot;
        public GameObject LoadingRoot;
        public GameObject TipsRoot;
        public GameObject LoadingAni;
        public Image ImageLoadBarBg;
        public Image ImageLoadBar;
        public Text TextLoadCount;
        public Text TextPercent;
        public Text TextMessage;
        public Image ImageIcon;
        public Text TextDescription;
        public Text TextFileSize;
        public float TipRandomTime = 3f;
        private LoadingParam _param;
        /// <summary>
        /// Selects how UpdateBar reads progress; set only by ReSetBar.
        /// </summary>
        private eLoadingPercent LoadingPercent;

        public int BarMax { get; protected set; }
        public int BarNow { get; protected set; }

        public LoadingParam Param
        {
            // Creates a default param on first read, so the callback properties below never
            // dereference null.
            get { return _param = (_param ?? new LoadingParam()); }
            protected set
            {
                _param = value;
            }
        }

        public Action OnTransitionEnterDone
        {
            // These read and write through Param; when Param is a shared preset, a callback set
            // here is stored on that preset.
            get { return Param.OnTransitionEnterDone; }
            set { Param.OnTransitionEnterDone = value; }
        }

        public Action OnTransitionLeaveDone
        {
            get { return Param.OnTransitionLeaveDone; }
            set { Param.OnTransitionLeaveDone = value; }
        }

        public override void AfterOtherPanelShow()
        {
            // Moves this panel to the end of its siblings so it draws above the panel that was
            // just shown, then lets the canvas re-sort.
            transform.SetAsLastSibling();
            CanvasControl.Instance.ResortingPanel();
        }

        public override void OnBackButtonClicked()
        {
        }

        public void Refresh(LoadingParam inParam)
        {
            // Stops the previous refresh and any tip rotation before the new param takes effect.
            StopAllCoroutines();
            Param = inParam;
            StartCoroutine(ProcessRefresh());
        }

        protected IEnumerator ProcessRefresh()
        {
            UIHelper.SetActive(LoadingRoot, false);
            // During the transition the background shows only in the sign-in scene; RefreshLoading
            // later applies the param's own ShowBackground.
            if (Util.SceneHelper.CheckScene(E_Scene.SignIn))
            {
                UIHelper.SetActive(ImageLoadingBg, true);
            }
            else
            {
                UIHelper.SetActive(ImageLoadingBg, false);
            }

            // A Black transition does not wait on its animation, so the loading widgets are shown
            // before it as well as after it.
            if (Param.Transition == ETransition.Black)
            {
                RefreshLoading();
            }

            yield return StartCoroutine(ProcessTransition());

            // Entering a scene ends with the panel closed; every other transition leaves the
            // loading view up with the map hidden.
            if (Param.Transition == ETransition.EnterScene)
            {
                ClosePanel();
            }
            else
            {
                CanvasControl.Instance.HidePanel<MapPanel>();
                RefreshLoading();
            }
        }

        public IEnumerator ProcessWaitAnimatorFinished()
        {
            yield return Util.AnimatorHelper.WaitAnimationEnd(PawAnimator);
        }

        protected IEnumerator ProcessTransition()
        {
            UIHelper.SetActive(CutoutPaw, true);

            // Enter and leave wait for the paw clip to end before invoking their callback; Black
            // plays without waiting; any other value hides the paw cutout.
            switch (Param.Transition)
            {
                case ETransition.EnterScene:
                    PawAnimator.Play(PawEnter);
                    yield return StartCoroutine(Util.AnimatorHelper.WaitAnimationEnd(PawAnimator));
                    if (Param.OnTransitionEnterDone != null)
                        Param.OnTransitionEnterDone();

                    break;

                case ETransition.LeaveScene:
                    PawAnimator.Play(PawLeave);
                    yield return StartCoroutine(Util.AnimatorHelper.WaitAnimationEnd(PawAnimator));
                    if (Param.OnTransitionLeaveDone != null)
                        Param.OnTransitionLeaveDone();
                    break;

                case ETransition.Black:
                    PawAnimator.Play(PawBlack);
                    break;

                default:
                    UIHelper.SetActive(CutoutPaw, false);
                    break;
            }
        }

        protected void RefreshLoading()
        {
            // Each widget's visibility follows its LoadingParam flag.
            UIHelper.SetActive(ImageLoadingBg, Param.ShowBackground);
            UIHelper.SetActive(TipsRoot, Param.ShowTips);
            UIHelper.SetActive(ImageLoadBarBg, Param.ShowLoadingBar);
            UIHelper.SetActive(LoadingRoot, Param.ShowLoading);

            UIHelper.SetActive(LoadingAni, Param.ShowLoadingAni);

            if (Param.ShowTips)
            {
                StartCoroutine(ProcessTipRandom());
            }
        }

        public void SetDescription(string inDesc)
        {
            UIHelper.SetText(TextDescription, inDesc);
            UIHelper.SetActive(TextDescription, true);
        }

        protected IEnumerator ProcessTipRandom()
        {
            // Runs until StopAllCoroutines or deactivation, picking a new tip every TipRandomTime
            // seconds.
            while (true)
            {
                RanddomTip();
                yield return new WaitForSeconds(TipRandomTime);
            }
        }

        public bool IsShow { get { return gameObject.activeSelf; } }

        public void HideTip()
        {
            UIHelper.SetActive(TipsRoot, false);
        }


        public void ShowTip()
        {
            UIHelper.SetActive(TipsRoot, true);
        }

        public void RanddomTip()
        {
            unitTips mTip = ManagerMain.GameMain.GetRandomTip();

            // Keeps the previous icon when the tip has no sprite.
            if (mTip.IconSprite != null)
            {
                UIHelper.SetSprite(ImageIcon, mTip.IconSprite);
            }

            // An empty tip is only logged; the message text is still set.
            if (string.IsNullOrEmpty(mTip.Info.TipInfo))
                Debug.Log("Tip is null");

            UIHelper.SetText(TextMessage, mTip.Info.TipInfo);
        }

        public void ShowBar()
        {
            UIHelper.SetActive(ImageLoadBarBg, true);
        }

        public void HideBar()
        {
            UIHelper.SetActive(ImageLoadBarBg, false);
            UIHelper.SetText(TextPercent, string.Empty);
        }

        /// <summary>
        /// Reset the Bar for start a new task.
        /// </summary>
        /// <param name="inMax"></param>
        /// <param name="inType"></param>
        public void ReSetBar(int inMax, eLoadingPercent inType = eLoadingPercent.OneByOne)
        {
            LoadingPercent = inType;

            // Clamps to 1 so the divisions in UpdateBar never divide by zero.
            if (inMax <= 0)
                inMax = 1;

            BarMax = inMax;
            BarNow = 0;

            UIHelper.SetFillAmount(ImageLoadBar, 0);
            SetPercent(0);
            SetLoadCount();
            UIHelper.SetText(TextFileSize, string.Empty);
        }

        /// <summary>
        /// Update the Bar.
        /// </summary>
        /// <param name="inProgress">In progress.</param>
        public void UpdateBar(float inProgress = 0)
        {
            float mPercent = 0;

            // Step mode when the enum holds its zero value: BarMax 4 and a third call give BarNow
            // 3 and 0.75, shown as 75%. BarNow can reach BarMax + 1, and Clamp01 caps the fill at
            // 1.
            if (LoadingPercent == 0)
            {
                if (BarNow > BarMax) return;

                BarNow++;
                mPercent = BarNow / (float)BarMax;
            }
            else
            {
                // In the other mode inProgress is an absolute count: with BarMax 10, 2.5 gives
                // BarNow 2 and a fill of 0.25.
                BarNow = Mathf.FloorToInt(inProgress);
                mPercent = inProgress / BarMax;
            }

            mPercent = Mathf.Clamp01(mPercent);

            UIHelper.SetFillAmount(ImageLoadBar, mPercent);
            SetPercent(mPercent);
            SetLoadCount();
        }

        private void SetLoadCount()
        {
            // Always clears the count text, whatever the bar state.
            UIHelper.SetText(TextLoadCount, string.Empty);
        }

        public void ShowPercent(bool bShow)
        {
            UIHelper.SetActive(TextPercent, bShow);
        }

        public void SetPercent(float inValue)
        {
            // Floors the value, so 0.999 shows as 99%.
            UIHelper.SetText(TextPercent, string.Format("{0}%", Mathf.FloorToInt(inValue * 100)));
        }

        public bool IsAnimationPlaying()
        {
            if (PawAnimator == null)
            {
                return false;
            }

            // Counts as playing when layer 0's state time is above zero or layer 0 is blending
            // between states.
            if (PawAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.0f)
                return true;
            if (PawAnimator.IsInTransition(0))
                return true;

            return false;
        }

        public void SetFileSize(long totalSize, long currentSize)
        {
            string currentText = GetSizeFormat(currentSize);
            string totalText = GetSizeFormat(totalSize);

            UIHelper.SetText(TextFileSize, string.Format("{0} / {1}", currentText, totalText));
        }

        public void ShowFileSize(bool bShow)
        {
            UIHelper.SetActive(TextFileSize, bShow);
        }

        /// <summary>
        /// Examples: 2,500,000 gives "2.50 MB", 1,500 gives "1.50 KB", 500 gives "500 Byte".
        /// </summary>
        public string GetSizeFormat(long inValue)
        {
            float mFileSize = inValue;

            //If it is huge then MB
            if (inValue >= LoadingPanel.FileSizeMb)
            {
                return string.Format(LoadingPanel.StringMbs, mFileSize / FileSizeMb);
            }
            else if (inValue >= LoadingPanel.FileSizeKb)
            {
                return string.Format(LoadingPanel.StringKbs, mFileSize / FileSizeKb);
            }
            else
                return string.Format(LoadingPanel.StringBytes, inValue);
        }
    }
}
