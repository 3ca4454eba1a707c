/*
 * Hosts one minigame at a time and drives it through a fixed flow. PlayGame instantiates the
 * LittleGameBase prefab picked by the game type, gives it the time, the parameters and
 * ReceiveGameEndEvent, and calls GameInit. The LetsPlayGame coroutine then plays the
 * ready/3-2-1/go sequence, calls GameStart, and polls eStatus until the game reports its end. It
 * then hands the result to the caller, waits for the game's AutoReturn, and closes through
 * ProcessReturn. Games call back into this panel for the countdown bar, the hint text, the tap and
 * score images, touch effects and NPC talk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Obrivel;
using UGui;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// Callback type for game start and for return after closing.
    /// </summary>
    public delegate void DelegateLittleGameAction();
    /// <summary>
    /// Receives the game's result and its GetValue number when the game ends.
    /// </summary>
    public delegate void DelegateLittleGameEnd(eLittleGameResult inResult, int inValue);

    /// <summary>
    /// 小遊戲核心介面
    /// 把需要的參數堆成list丟進來把控遊戲進度
    /// 至少需要一個list的參數切進來
    /// 派送隨機值給遊戲子物件
    /// 遊戲結束時判斷結果再回傳給執行者
    /// </summary>
    public class LittleGamePanel : BaseUiPanel
    {
        #region Const Value
        public const string Name = "UGuiPrefabs/LittleGameUI/LittleGamePanel";

        /// <summary>
        /// 提示面板的Order
        /// </summary>
        public const int TipsOrder = 5;
        #endregion

        #region Inspector
        [Header("遊戲核心Prefab")]
        public GameObject GameRoot;
        public List<LittleGameBase> LittleGames;
        [Header("新版時間設定")]
        public CanvasGroup NewTimeCg;
        public Text CountDownText;
        public TextColor CountDownColor;
        [Header("進度條")]
        public CanvasGroup ProgressCg;
        public Image ProgressImage;
        #endregion //Inspector

        #region Runtime Value
        /// <summary>
        /// True from PlayGame until ProcessReturn; while set, further PlayGame calls are ignored.
        /// </summary>
        public bool IsPlaying;
        /// <summary>
        /// 提示語的Fade用Tween
        /// </summary>
        public Tween TapFadeTween { get; set; }
        /// <summary>
        /// Ghost評分的Scale用tween
        /// </summary>
        public Tween GhostScaleTween { get; set; }
        /// <summary>
        /// Ghost評分的Fade用Tween
        /// </summary>
        public Tween GhostFadeTweenl { get; set; }
        /// <summary>
        /// Overwritten by every PlayGame with the requested play time.
        /// </summary>
        public float GamePlayTime = 10f;
        /// <summary>
        /// Seconds ProcessEnding waits, after the game allows return, before closing.
        /// </summary>
        public float GameEndingTime = 3f;

        /// <summary>
        /// Flow state: WAITING, PREPARE, PLAYING, ENDING, RETURN; LetsPlayGame polls it for ENDING.
        /// </summary>
        public eLittleGameStatus eStatus;
        public GameObject ClickEffect;
        public GameObject TipPanelObject;
        public Image TipReadyImage;
        public Image TipGoImage;
        public UITweener TipReadyTween;
        public UITweener TipGoTween;

        public LittleGameBase BaseGame;

        public Canvas TipsCanvas;
        public Image TimeFrameImage;
        public Image TimeBarImage;
        public Image TimeClockImage;

        public Text HintText;
        private Tween HintTextTween;

        public GameObject CountDownAudio;
        /// <summary>
        /// 時間倒數三秒剩餘的提示音
        /// </summary>
        public GameObject CountDown3;
        /// <summary>
        /// 時間倒數二秒剩餘的提示音
        /// </summary>
        public GameObject CountDown2;
        /// <summary>
        /// 時間倒數一秒剩餘的提示音
        /// </summary>
        public GameObject CountDown1;
        public Image[] DotImage;
        public Image NumberImage;
        public EnumIcon EnumNumber;

        public Image BlackBGImage;
        public Canvas BlackBGCanvas;

        public Image TapImage;
        public Image TapGhostImage;
        public EnumIcon EnumTapIcon;
        public EnumIcon EnumGhostTapIcon;
        public UITweener TapTween;
        public TweenScale TapScaleTween;
        public Sprite TapSprite;

        public float CdStartTime
        {
            get
            {
                return mCdStartTime;
            }
        }
        

        /// <summary>
        /// Seconds left on the countdown bar, lowered by 1 on each RepeatCountDown tick.
        /// </summary>
        private float mCdStartTime;
        /// <summary>
        /// Time-up callback, called once when the countdown reaches 0 and then cleared.
        /// </summary>
        private System.Action mTimesUpCallback;


        /// <summary>
        /// Cached in Start; PlayVfx(GameObject) returns null until both this and UguiCamera are
        /// set.
        /// </summary>
        private RectTransform CanvasTran;
        private Camera UguiCamera;
        private Canvas MyCanvas;
        #endregion

        #region Event and Delegate
        private event DelegateLittleGameAction GameStartEvent;
        private event DelegateLittleGameEnd GameEndEvent;
        private event DelegateLittleGameAction GameReturnEvent;
        #endregion //Event and Delegate

        #region Message
        /// <summary>
        /// Empty override, so the base back-button handling does not run for this panel.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }
        
        /// <summary>
        /// 啟動小遊戲
        /// </summary>
        /// <param name="inGame">遊戲設定</param>
        /// <param name="inStart"></param>
        /// <param name="inEnding"></param>
        /// <param name="inReturn"></param>
        public void PlayGame(baseSkill inGame, DelegateLittleGameAction inStart = null, DelegateLittleGameEnd inEnding = null, DelegateLittleGameAction inReturn = null)
        {
            // Converts the skill into game parameters and uses its SkillCDTime as the play time.
            var param = baseSkillHelper.GetLittleGameParameter(inGame);
            PlayGame(inGame.LittleGameType, param, inGame.SkillCDTime, inStart, inEnding, inReturn);
        }

        /// <summary>
        /// Places the panel canvas one above the previous order and the tips canvas TipsOrder above
        /// that, on the same sorting layer. Starting from 10, the panel gets 11 and the tips get
        /// 16, and 16 is returned so the next panel stacks above the tips.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;
            inLastOrder += TipsOrder;
            TipsCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            TipsCanvas.sortingOrder = inLastOrder;
            return inLastOrder;
        }

        /// <summary>
        /// 啟動小遊戲
        /// </summary>
        /// <param name="eType"></param>
        /// <param name="inParam"></param>
        /// <param name="inStart"></param>
        /// <param name="inEnding"></param>
        /// <param name="inReturn"></param>
        public void PlayGame(E_AddFuncType eType, JSONObject inParam, float inTime, DelegateLittleGameAction inStart = null, DelegateLittleGameEnd inEnding = null, DelegateLittleGameAction inReturn = null)
        {
            //遊戲中
            if (IsPlaying)
            {
                return;
            }

            // Reset runs before the new callbacks are stored; it destroys any previous game
            // instance and turns IsAudoStart back on.
            Reset();

            IsPlaying = true;
            GamePlayTime = inTime;
            GameStartEvent = inStart;
            GameEndEvent = inEnding;
            GameReturnEvent = inReturn;

            // The enum value is used as an index, so the order of LittleGames must follow
            // E_AddFuncType.
            BaseGame = Instantiate(LittleGames[(int)eType]);
            if (BaseGame == null)
            {
                // If no instance is created, the panel closes at once and still runs the return
                // callback.
                ProcessReturn();
                return;
            }
            BaseGame.transform.SetParent(GameRoot.transform, false);
            BaseGame.gameObject.SetActive(true);
            BaseGame.SetData(GamePlayTime, inParam, ReceiveGameEndEvent);
            BaseGame.GameInit(this);

            // Shows the full time before the countdown starts ticking.
            SetCountDownTime(GamePlayTime);

            //立刻啟動遊戲
            if(IsAudoStart)
            {
                // GameInit runs between Reset and this check, so a game that wants to start later
                // can call SetAudoStart(false) there and StartPlayGame afterwards.
                StartPlayGame();
            }
        }


        void OnDestroy()
        {
            HintTextTween = null;
            CanvasTran = null;
            UguiCamera = null;
            TapFadeTween = null;
            GhostScaleTween = null;
            GhostFadeTweenl = null;
            GameStartEvent = null;
            GameEndEvent = null;
            GameReturnEvent = null;
            mTimesUpCallback = null;
        }

        /// <summary>
        /// Caches the canvas rect and UI camera that the touch-effect methods use to turn screen
        /// points into world points.
        /// </summary>
        protected virtual void Start()
        {
            CanvasTran = CanvasControl.Instance.CanvasRect;
            UguiCamera = CanvasControl.Instance.gameObject.GetComponent<Canvas>().worldCamera;
        }
        #endregion //Message

        #region Internal
        #region Common
        /// <summary>
        /// 重置
        /// </summary>
        void Reset()
        {
            // Auto start is the default for every new game.
            IsAudoStart = true;

            //提示圖案都關閉
            SetTipGoActive(false);
            SetTipReadyActive(false);
            ShowTimeBar(false);
            SetDotActive(false);
            SetNumberActive(false);
            SetProgressActive(false);
            ShowHintMessage(false);

            ResetTapImageFade(0f);

            // Fades the dim background toward half alpha and enables its image.
            ShowBlackBG(true);
            BlackBGActive(true);

            if (BaseGame != null)
            {
                Destroy(BaseGame.gameObject);
            }
            BaseGame = null;
            UIHelper.SetText(HintText, string.Empty);
            // WAITING is also the state ProcessReturn leaves behind, so each run starts and ends
            // in the same state.
            SetStatus(eLittleGameStatus.WAITING);
        }

        /// <summary>
        /// 遊戲流程
        /// </summary>
        IEnumerator LetsPlayGame()
        {
            //開始
            yield return StartCoroutine(ProcessPrepare());

            //開始玩
            ProcessPlaying();

            //等待結束
            while (eStatus != eLittleGameStatus.ENDING)
            {
                // Polls once per frame until the game calls ReceiveGameEndEvent.
                yield return new WaitForEndOfFrame();
            }

            //遊戲結束
            yield return StartCoroutine(ProcessEnding());

            //結尾
            ProcessReturn();
        }

        /// <summary>
        /// 更新狀態機
        /// </summary>
        /// <param name="inType"></param>
        void SetStatus(eLittleGameStatus inType)
        {
            eStatus = inType;
        }

        /// <summary>
        /// 預備動作
        /// </summary>
        /// <returns></returns>
        IEnumerator ProcessPrepare()
        {
            // Runs the ready sequence, about 4.6 s in total: 0.5 s, three dots at 0.2 s each, the
            // numbers 3, 2, 1 for one second each, then "go" for 0.5 s.
            SetStatus(eLittleGameStatus.PREPARE);

            SetTipReadyActive(true);
            PlayTipReady(true);

            yield return new WaitForSeconds(0.5f);

            for (var i = 0; i < 3; i++)
            {
                SetDotActive(i, true);
                yield return new WaitForSeconds(0.2f);
            }

            SetNumberActive(true);
            for (var i = 3; i > 0; i--)
            {
                SetNumberImage(i);
                Singleton<AudioSingleton>.Instance.Play(CountDownAudio);
                yield return new WaitForSeconds(1f);
            }

            SetNumberActive(false);
            SetDotActive(false);
            SetTipGoActive(true);
            PlayTipGo(true);
            Singleton<AudioSingleton>.Instance.Play(CountDownAudio, 0f, 1.2f);

            // PLAYING is set as "go" appears, but GameStart runs only after the following 0.5 s
            // wait, when LetsPlayGame reaches ProcessPlaying.
            SetStatus(eLittleGameStatus.PLAYING);
            yield return new WaitForSeconds(0.5f);
            SetTipGoActive(false);
            SetTipReadyActive(false);
        }

        /// <summary>
        /// 遊戲過程
        /// </summary>
        void ProcessPlaying()
        {
            BaseGame.GameStart();
            if (GameStartEvent != null)
            {
                GameStartEvent.Invoke();
            }
        }

        /// <summary>
        /// Passed to the game through SetData; it is the only shown place where the state becomes
        /// ENDING.
        /// </summary>
        void ReceiveGameEndEvent()
        {
            SetStatus(eLittleGameStatus.ENDING);
        }

        /// <summary>
        /// 遊戲結束
        /// </summary>
        /// <returns></returns>
        IEnumerator ProcessEnding()
        {
            // The result is reported to the caller first. Closing then waits until the game sets
            // AutoReturn, so a game can keep its end screen up as long as it needs.
            var eResult = BaseGame.GetResult();
            if(GameEndEvent != null)
            {
                GameEndEvent.Invoke(eResult, BaseGame.GetValue());
            }
            
            //確保所有遊戲都結束才會關閉
            while (!BaseGame.AutoReturn)
            {
                yield return new WaitForEndOfFrame();
            }
            
            ShowBlackBG(false);

            EndTap();

            yield return new WaitForSeconds(GameEndingTime);
            // RETURN marks the end of the ending phase; LetsPlayGame then calls ProcessReturn.
            SetStatus(eLittleGameStatus.RETURN);
        }

        /// <summary>
        /// 結束點擊
        /// </summary>
        public void EndTap()
        {
            TapTweenPlay(false);
            TapFadePlay(false);
            TapScalePlay(false, Vector3.one, 0f);
        }

        /// <summary>
        /// Forwards a return request to the running game; nothing happens when no game is loaded.
        /// </summary>
        public void DoManualReturn()
        {
            if (BaseGame != null)
            {
                BaseGame.DoManualReturn();
            }
        }

        /// <summary>
        /// 結尾處理
        /// </summary>
        public void ProcessReturn()
        {
            IsPlaying = false;

            if (BaseGame != null)
            {
                BaseGame.ClosePanel();
            }

            if (GameReturnEvent != null)
            {
                GameReturnEvent.Invoke();
            }

            HideNpcTalkPanel();

            CanvasControl.Instance.HidePanel<LittleGamePanel>();

            SetStatus(eLittleGameStatus.WAITING);
        }
        #endregion //Common

        /// <summary>
        /// 播放提示即將開始動畫
        /// </summary>
        /// <param name="bPlay"></param>
        void PlayTipReady(bool bPlay)
        {
            // Rewinds before playing so the animation starts from its first frame on every run.
            if (TipReadyTween != null)
            {
                TipReadyTween.ResetToBeginning();
                TipReadyTween.Play(bPlay);
            }
        }

        /// <summary>
        /// 播放遊戲開始動畫
        /// </summary>
        /// <param name="bPlay"></param>
        void PlayTipGo(bool bPlay)
        {
            if (TipGoTween != null)
            {
                TipGoTween.ResetToBeginning();
                TipGoTween.Play(bPlay);
            }
        }

        void SetTipReadyActive(bool bActive)
        {
            UIHelper.SetEnable(TipReadyImage, bActive);
        }

        void SetTipGoActive(bool bActive)
        {
            UIHelper.SetEnable(TipGoImage, bActive);
        }

        void SetDotActive(bool bActive)
        {
            for (var i = 0; i < DotImage.Length; i++)
            {
                UIHelper.SetEnable(DotImage[i], bActive);
            }
        }

        /// <summary>
        /// Indexes past the end of DotImage are ignored, so the three-step dot loop also works with
        /// fewer dots.
        /// </summary>
        void SetDotActive(int idx, bool bActive)
        {
            if (idx < DotImage.Length)
            {
                UIHelper.SetEnable(DotImage[idx], bActive);
            }
        }

        void SetNumberActive(bool bActive)
        {
            UIHelper.SetEnable(NumberImage, bActive);
        }

        /// <summary>
        /// EnumNumber shows the image that belongs to the given number (3, 2 or 1).
        /// </summary>
        void SetNumberImage(int number)
        {
            UIHelper.SetEnum(EnumNumber, number);
        }
        #endregion //Internal

        #region External
        /// <summary>
        /// Builds the localization key from the enum name; MemorySearch becomes
        /// "LittleGame_MemorySearch".
        /// </summary>
        public static string GetGameHintMessage(eLittleHintType inType)
        {
            return LocalizeManager.Instance.GetMessage("LittleGame_" + inType.ToString());
        }

        /// <summary>
        /// 時間計時器出現
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowTimeBar(bool bShow = true)
        {
            if (NewTimeCg != null)
            {
                if (bShow)
                {
                    NewTimeCg.FadeIn(0.2f);
                }
                else
                {
                    NewTimeCg.FadeOut(0.2f);
                }
            }
        }

        /// <summary>
        /// 進度條出現
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowProgressBar(bool bShow = true)
        {
            if (ProgressCg != null)
            {
                if (bShow)
                {
                    ProgressCg.FadeIn(0.2f);
                }
                else
                {
                    ProgressCg.FadeOut(0.2f);
                }
            }
        }

        /// <summary>
        /// 更新進度條
        /// </summary>
        /// <param name="inAmount"></param>
        public void SetProgressBar(float inAmount)
        {
            // The fill is clamped to 0..1, so 1.4 shows a full bar and -0.2 an empty one.
            UIHelper.SetFillAmount(ProgressImage, Mathf.Clamp01(inAmount));
        }

        public void SetProgressActive(bool bActive = true)
        {
            UIHelper.SetActive(ProgressCg, bActive);
        }

        /// <summary>
        /// 更新小遊戲遊玩文字訊息
        /// </summary>
        /// <param name="inType"></param>
        public void SetGameHintMessage(eLittleHintType inType)
        {
            UIHelper.SetText(HintText, GetGameHintMessage(inType));
        }

        public void ShowHintMessage(bool bShow = true)
        {
            UIHelper.SetActive(HintText, bShow);
        }

        /// <summary>
        /// 播放提示訊息及倒數時間
        /// </summary>
        /// <param name="inTime"></param>
        /// <param name="inCallback"></param>
        public void PlayTimeBar(float inTime, Action inCallback = null)
        {
            if (HintTextTween != null)
            {
                HintTextTween.Play();
            }
            else
            {
                HintTextTween = HintText.transform.DOScale(1.1f, 0.2f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.OutSine);
            }

            mCdStartTime = inTime;
            SetCountDownTime(mCdStartTime);
            InvokeRepeating("RepeatCountDown", 1f, 1f);
            mTimesUpCallback = inCallback;
        }

        /// <summary>
        /// 倒數計時走
        /// </summary>
        void RepeatCountDown()
        {
            // Counts down by whole seconds; the 3, 2 and 1 cues match only exact values, which a
            // whole-number start time produces.
            mCdStartTime--;
            SetCountDownTime(mCdStartTime);

            if (mCdStartTime == 3)
            {
                Singleton<AudioSingleton>.Instance.PlayPool(CountDown3);
            }
            else if (mCdStartTime == 2)
            {
                Singleton<AudioSingleton>.Instance.PlayPool(CountDown2);
            }
            else if (mCdStartTime == 1)
            {
                Singleton<AudioSingleton>.Instance.PlayPool(CountDown1);
            }

            // The callback is cleared after its first call, so later ticks below 0 do not call it
            // again; the ticks continue until StopTimeBar cancels them.
            if (mCdStartTime <= 0f && mTimesUpCallback != null)
            {
                mTimesUpCallback();
                mTimesUpCallback = null;
            }
        }

        /// <summary>
        /// 停止遊戲提示訊息及倒數時間
        /// </summary>
        public void StopTimeBar()
        {
            if (HintTextTween != null)
            {
                HintTextTween.Pause();
            }

            // Cancels every Invoke on this component, which stops the RepeatCountDown ticks.
            CancelInvoke();
        }

        /// <summary>
        /// 倒數時間
        /// </summary>
        void SetCountDownTime(float inTime)
        {
            // Raises negative times to 0 and leaves other values as they are; the display then
            // floors, so 7.9 shows "7".
            inTime = Mathf.Clamp(inTime, 0f, inTime);
            UIHelper.SetText(CountDownText, Mathf.FloorToInt(inTime).ToString());
            // Forces the warning color for the last three seconds and below.
            UIHelper.SetForceColor(CountDownColor, inTime <= 3);
        }

        /// <summary>
        /// 滑動螢幕特效
        /// </summary>
        public void PlayClickVfx()
        {
            PlayVfx(ClickEffect);
        }

        /// <summary>
        /// 播放點擊特效
        /// </summary>
        /// <param name="inVfx"></param>
        public GameObject PlayVfx(GameObject inVfx)
        {
            // Plays the effect at the first touch that yields an instance and returns it. With no
            // touches, or before Start has cached the camera and canvas, it returns null.
            if (UguiCamera == null || CanvasTran == null || inVfx == null)
            {
                return null;
            }

            Vector3 pos;
            GameObject newVfx = null;

            foreach(var touch in Input.touches)
            {
                pos = UguiCamera.ScreenToWorldPoint(touch.position);
                // Moves the effect one unit along z from the converted touch point.
                pos.z += 1;
                newVfx = Singleton<VisualEffectSingleton>.Instance.Play(inVfx, pos);
                if (newVfx != null)
                {
                    // Keeps the world position while parenting to this panel, then resets scale so
                    // the panel's scale does not shrink the effect.
                    newVfx.transform.SetParent(transform, true);
                    newVfx.transform.localScale = Vector3.one;

                    // Sorts the particles onto the tips canvas so effects draw above the game.
                    CanvasControl.ParticleRendererResort(newVfx, TipsCanvas, TipsOrder);
                    break;
                }
            }

            return newVfx;
        }

        public void PlayVfx(GameObject inVfx, Vector3 screenPos)
        {
            if (inVfx == null)
            {
                return;
            }

            var pos = UguiCamera.ScreenToWorldPoint(screenPos);
            pos.z += 1f;

            var newVfx = Singleton<VisualEffectSingleton>.Instance.Play(inVfx, pos);
            if (newVfx != null)
            {
                // Unlike the touch version, this parents with worldPositionStays false, so the
                // converted point becomes the effect's local position.
                newVfx.transform.SetParent(transform, false);
                newVfx.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Turns the dim image on or off; ShowBlackBG only fades its alpha.
        /// </summary>
        public void BlackBGActive(bool bActive)
        {
            UIHelper.SetEnable(BlackBGImage, bActive);
        }

        public void ShowBlackBG(bool bShow)
        {
            if (BlackBGImage != null)
            {
                // Fades to 0.5 alpha when shown and to 0 when hidden, over 0.5 s.
                BlackBGImage.DOFade(bShow ? 0.5f : 0f, 0.5f).SetEase(Ease.OutSine);
            }
        }

        /// <summary>
        /// Disabling the tweener stops it; Play is called only when it is turned on.
        /// </summary>
        public void TapTweenPlay(bool bPlay)
        {
            if (TapTween != null)
            {
                TapTween.enabled = bPlay;
            }
            if (bPlay && TapTween != null)
            {
                TapTween.Play(bPlay);
            }
        }

        public void TapRecoverRotation()
        {
            // Rotates the tap image back to 14 degrees on z over 0.2 s.
            TapImage.rectTransform.DOLocalRotate(new Vector3(0f, 0f, 14f), 0.2f);
        }
        #endregion //External


        #region 評分的顯示變化
        /// <summary>
        /// 評分圖的變化
        /// </summary>
        public void ScoreImageFade()
        {
            // Finishes any running ghost tweens and resets the ghost first, so this effect always
            // starts at scale 1 and full white.
            ScoreTweenComplete();

            // Over 1 s the ghost grows to 3x while fading out, giving a burst effect.
            GhostScaleTween = TapGhostImage.rectTransform.DOScale(3f, 1f)
                .SetEase(Ease.OutQuad);

            GhostFadeTweenl = TapGhostImage.DOFade(0f, 1f).SetEase(Ease.OutQuad);
        }
        /// <summary>
        /// 評分圖的變化
        /// </summary>
        public void ScoreShowing()
        {
            ScoreTweenComplete();

            // Bounces up to 2.5x and stays visible, because no fade runs here.
            GhostScaleTween = TapGhostImage.rectTransform.DOScale(2.5f, 1f)
                .SetEase(Ease.OutBounce);
        }

        /// <summary>
        /// Complete jumps running tweens to their end values. The color and scale are then set
        /// explicitly so the next effect starts from a known state.
        /// </summary>
        private void ScoreTweenComplete()
        {
            if (GhostScaleTween != null)
            {
                GhostScaleTween.Complete();
            }

            if (GhostFadeTweenl != null)
            {
                GhostFadeTweenl.Complete();
            }

            TapGhostImage.color = Color.white;
            TapGhostImage.rectTransform.localScale = Vector3.one;
        }

        public void ResetTapImageFade(float inDuration = 0f)
        {
            if (TapGhostImage != null)
            {
                // With the default duration 0 the ghost is hidden at once. The tween is stored so
                // ScoreTweenComplete can finish it later.
                GhostFadeTweenl = TapGhostImage.DOFade(0f, inDuration);
            }
        }

        /// <summary>
        /// 播放點擊圖示的Scale動畫
        /// </summary>
        /// <param name="inFrom"></param>
        /// <param name="bPlay"></param>
        public void TapScalePlay(bool bPlay, Vector3 inFrom, float inDuration = 0.3f)
        {
            UIHelper.SetEnable(TapScaleTween, bPlay);
            if (bPlay && TapScaleTween != null)
            {
                TapScaleTween.from = inFrom;
                // Scales up by 0.1 on each axis, so a start of (1, 1, 1) pulses to (1.1, 1.1,
                // 1.1).
                TapScaleTween.to = inFrom + Vector3.one * 0.1f;
                TapScaleTween.duration = inDuration;
                TapScaleTween.ResetToBeginning();
                TapScaleTween.Play(bPlay);
            }
        }

        /// <summary>
        /// 播放點擊圖示的Tween
        /// </summary>
        /// <param name="bPlay"></param>
        public void TapFadePlay(bool bPlay)
        {
            // Finishes the previous fade first so two fades never run on the image at the same
            // time.
            if (TapFadeTween != null)
            {
                TapFadeTween.Complete();
            }

            TapFadeTween = TapImage.DOFade(bPlay ? 1f : 0f, 1f)
                .SetEase(Ease.OutQuad)
                .SetAutoKill(true);
        }

        /// <summary>
        /// 改變點擊圖示下的文字
        /// </summary>
        /// <param name="inResult"></param>
        /// <param name="bInit"></param>
        public void SetTapImage(eLittleGameResult inResult, bool bInit = false)
        {
            SetTapImageActive(true);
            // On init the tap image gets the default TapSprite; afterwards both the tap and ghost
            // icons follow the result's enum value.
            if (bInit)
            {
                TapImage.sprite = TapSprite;
            }
            else
            {
                UIHelper.SetEnum(EnumTapIcon, (int)inResult);
                UIHelper.SetEnum(EnumGhostTapIcon, (int)inResult);
            }
        }

        /// <summary>
        /// 點擊單子的Active
        /// </summary>
        /// <param name="bActive"></param>
        public void SetTapImageActive(bool bActive)
        {
            UIHelper.SetEnable(TapImage, bActive);
        }
        #endregion //評分的顯示變化

        #region 新版提示
        public void ShowHintPanel(bool bShow)
        {
            UIHelper.SetActive(TipPanelObject, bShow);
        }

        public void ShowNpcTalkPanel(int inId, string inContext)
        {
            // Opens or reuses the NPC talk panel and fills in the character and its localized
            // text; ProcessReturn hides it again.
            var talk = CanvasControl.Instance.ShowPanel<LittleGameNpcTalk>(LittleGameNpcTalk.Name);
            if (talk != null)
            {
                talk.Refresh(inId, inContext);
            }
        }

        public void HideNpcTalkPanel()
        {
            CanvasControl.Instance.HidePanel<LittleGameNpcTalk>();
        }
        #endregion //新版提示


        #region 自動開始
        /// <summary>
        /// 使否一開始就會直接開始玩小遊戲
        /// </summary>
        private bool IsAudoStart;

        /// <summary>
        /// 設定是否會直接開始遊戲
        /// </summary>
        /// <param name="bAuto"></param>
        public void SetAudoStart(bool bAuto)
        {
            IsAudoStart = bAuto;
        }

        /// <summary>
        /// 開始小遊戲
        /// </summary>
        public void StartPlayGame()
        {
            // Runs the whole prepare, play, end and return flow in one coroutine on this panel.
            StartCoroutine(LetsPlayGame());
        }
        #endregion //自動開始
    }
}
