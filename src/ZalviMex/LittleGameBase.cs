/*
 * Defines the shared lifecycle of the little mini-games, plus two of them: a tap-to-grow chick
 * game and a quiz in which one card is the right answer. A caller passes the time, JSON parameters
 * and an end callback through SetData, which parses Values and IntList through the overridable
 * SetParam. GameInit then binds the LittleGamePanel, and GameStart enables play and starts the
 * time bar. GameEnd settles MyResult and eventually reaches the base GameEnd, which invokes the
 * callback. The chick game compares its click count with three thresholds from Values, and the
 * quiz judges the clicked card by its index; both drive the shared panel's time bar, hints and
 * score image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Obrivel;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ZalviMex
{
	public abstract class LittleGameBase : MonoBehaviour
	{
		public const string ParamValueKey = "Values";
		public const string ParamDescKey = "Description";
        public const string ParamStringKey = "StringList";
        public const string ParamIntKey = "IntList";
        public const string ParamBackgroundKey = "Background";
        public const string ParamCharacterKey = "CharacterId";
        [Header("Audio")]
        public GameObject WinSfx;
		public GameObject LoseSfx;
		public GameObject TimesUpSfx;
		public GameObject PlayingBgm;
		/// <summary>
		/// Reset to Bad on every SetData, so a game that ends without setting it reports Bad.
		/// </summary>
		protected eLittleGameResult MyResult;
		/// <summary>
		/// Subclasses pass this to the panel's time bar in GameStart.
		/// </summary>
		protected float Duration;
		/// <summary>
		/// Integers from the "Values" array; the chick game reads indexes 0 to 2 as its tier
		/// thresholds.
		/// </summary>
		protected List<int> Values;
        protected List<int> IntList;
		protected bool IsPlaying;
		/// <summary>
		/// Stored by SetData and invoked by the base GameEnd.
		/// </summary>
		protected Action EndEvent;
		protected LittleGamePanel RootPanel;

		public eLittleGameResult GetResult()
		{
			return MyResult;
		}

		public virtual void SetData(float inTime, JSONObject inParam, Action inCallback)
		{
			// The result is reset before SetParam runs so that an earlier round's outcome doesn't
			// carry over.
			MyResult = eLittleGameResult.Bad;
			Duration = inTime;
			SetParam(inParam);
			EndEvent = inCallback;
		}

		protected virtual void SetParam(JSONObject inParam)
        {
            // Both lists are rebuilt on every call, and a missing key leaves its list empty rather
            // than null; entries keep their array order.
            Values = new List<int>();
            IntList = new List<int>();
            if (inParam.HasField(ParamValueKey))
			{
				JSONObject lJSONObject = inParam[ParamValueKey];
				for (int i = 0; i < lJSONObject.Count; i++)
				{
					Values.Add(lJSONObject[i].IntNum);
				}
			}
            if (inParam.HasField(ParamIntKey))
            {
                JSONObject lJSONObject = inParam[ParamIntKey];
                for (int i = 0; i < lJSONObject.Count; i++)
                {
                    IntList.Add(lJSONObject[i].IntNum);
                }
            }
		}

		public virtual void GameInit(LittleGamePanel inPanel)
		{
			RootPanel = inPanel;
		}

		protected virtual void GameEnd()
		{
			// The null check lets SetData be given no callback.
			if (EndEvent != null)
				EndEvent();
		}

		public abstract int GetValue();

		public abstract void GameStart();

		public virtual bool AutoReturn
		{
			get { return true; }
		}

		public virtual void DoManualReturn()
		{
		}

		public abstract void ClosePanel();
	}

	/// <summary>
	/// ちっちゲーム
	/// </summary>
	public class LittleGameChick : LittleGameBase
	{
        public int ClickCount;

        public GameObject ChickObject;
        public Image ChickImage;
        public UITweener ChickPosTween;
        public RectTransform ChickTran;
        public Button ClickButton;
        public TweenRotation LeftWing;
        public TweenRotation RightWing;
        public Image ExpressionImage;

        public GameObject ClickVfx;

        public GameObject ChickAudio;
        public GameObject[] ChickAudioList;

        /// <summary>
        /// Heal amounts that GetValue returns for each result tier.
        /// </summary>
        public int HealBad = 10;
		public int HealGood = 20;
		public int HealGreat = 30;
		public int HealPerfect = 40;
        public float ScaleSizePerClick = 50;   //ちっちサイズ変動、クリック回数の50で割る、例えば 100 回で3倍にする
        /// <summary>
        /// A random clip from ChickAudioList plays on every click count divisible by this; 3 gives
        /// clicks 3, 6 and 9.
        /// </summary>
        public int AudioFreq = 3;

        public float ChichDisappearTime = 1.5f;   //ちっち消失時間

        public float ShakeTime = 0.2f;         //ちっちシェイク時間
        public float ShakeStrength = 10;        //ちっちシェイク強度

        public static string Name = "UGuiPrefabs/LittleGameUI/LittleGameChick";

        /// <summary>
        /// Holds the running shake so the next click can finish and kill it first.
        /// </summary>
        private Tween ShakeTween;

        void OnDestroy()
        {
            ShakeTween = null;
        }
		public override void ClosePanel()
		{
			gameObject.SetActive(false);
        }

		public override void GameInit(LittleGamePanel inPanel)
		{
            base.GameInit(inPanel);
            // Clicks stay blocked until GameStart; the chick starts at scale 1 with its expression
            // image hidden.
            SetClickButtonInteractive(false);
            RootPanel.TapScalePlay(true, Vector3.one);
            RootPanel.TapFadePlay(true);
            RootPanel.SetTapImage(eLittleGameResult.Good);
            PlayChickPosition();
            PlayChickFaceOff(false);
            SetChickScale(0);
            RootPanel.ShowTimeBar();
            RootPanel.SetGameHintMessage(eLittleHintType.FastClick);
            RootPanel.ShowHintMessage();
            RootPanel.ShowProgressBar();
            RootPanel.SetProgressActive();
            RootPanel.SetProgressBar(0);
            Singleton<AudioSingleton>.Instance.PlayPool(ChickAudio);
		}

		public override void GameStart()
		{
			SetClickButtonInteractive(true);
			// The count resets here rather than in GameInit, so only clicks made after the start
			// are counted.
			ClickCount = 0;
            RootPanel.TapScalePlay(true, Vector3.one);
			RootPanel.TapFadePlay(true);
			// A timeout goes straight into GameEnd.
			RootPanel.PlayTimeBar(Duration, GameEnd);
        }

		public override int GetValue()
		{
			// Bad and any other unlisted result return HealBad.
			if (MyResult == eLittleGameResult.Perfect)
				return HealPerfect;
			if (MyResult == eLittleGameResult.Great)
				return HealGreat;
			if (MyResult == eLittleGameResult.Good)
				return HealGood;
			return HealBad;
		}

		public void OnClick()
		{
			ClickCount++;
			RootPanel.PlayVfx(ClickVfx);
            SetChickScale(ClickCount);
            PlayWing();
            StartShakeChick();
            // Values needs at least three entries; index 2 is the Perfect threshold that the
            // progress bar fills toward.
            RootPanel.SetProgressBar(ClickCount / (float)Values[2]);
            // Great and Good use equality, so their feedback fires once, on the exact click. With
            // Values 10, 20, 30, click 10 shows Good, click 20 shows Great, and click 30 shows
            // Perfect and ends the game.
            if (ClickCount >= Values[2])
			{
                RootPanel.SetTapImage(eLittleGameResult.Perfect, false);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.PerfectClick);
                GameEnd();
			}
			else if (ClickCount == Values[1])
			{
                RootPanel.SetTapImage(eLittleGameResult.Great, false);
                RootPanel.ScoreImageFade();
                RootPanel.SetGameHintMessage(eLittleHintType.GreatClick);
            }
			else if (ClickCount == Values[0])
			{
                RootPanel.SetTapImage(eLittleGameResult.Good, false);
                RootPanel.SetGameHintMessage(eLittleHintType.GoodClick);
                RootPanel.ScoreImageFade();
                RootPanel.TapTweenPlay(false);
                RootPanel.TapScalePlay(true, Vector3.one, 0.3f);
                RootPanel.TapRecoverRotation();
            }
            // Clips are skipped when ChickAudioList is empty.
            if( ClickCount % AudioFreq == 0 && ChickAudioList.Length > 0)
                Singleton<AudioSingleton>.Instance.PlayPool(ChickAudioList[UnityEngine.Random.Range(0,ChickAudioList.Length)]);

        }

		protected override void GameEnd()
		{
			// The button is switched off first so that clicks during the end sequence aren't
			// counted.
			SetClickButtonInteractive(false);
            ProcessResult();
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false);
            RootPanel.ShowHintMessage(false);
            RootPanel.ShowProgressBar(false);
            // Shrinks the chick to zero over ChichDisappearTime with an InBack ease, while
            // base.GameEnd below fires the callback at once without waiting.
            PlayChickDisappear(ChichDisappearTime);
            PlayChickFaceOff(true);
			base.GameEnd();
		}

		private void ProcessResult()
		{
			// Uses >= rather than OnClick's equality, so counts between thresholds still score:
			// with 10, 20, 30, 25 clicks give Great and 9 give Bad.
			if (ClickCount >= Values[2])
				MyResult = eLittleGameResult.Perfect;
			else if (ClickCount >= Values[1])
				MyResult = eLittleGameResult.Great;
			else if (ClickCount >= Values[0])
				MyResult = eLittleGameResult.Good;
			else
				MyResult = eLittleGameResult.Bad;
		}

		private void SetClickButtonInteractive(bool bActive)
		{
			ClickButton.interactable = bActive;
		}

        private void PlayChickPosition()
        {
            ChickPosTween.ResetToBeginning();
            ChickPosTween.PlayForward();
        }

        private void SetChickActive(bool bActive)
        {
            ChickImage.enabled = bActive;
        }

        private void PlayChickDisappear(float duration)
        {
            ChickTran.DOScale(0, duration).SetEase(Ease.InBack).SetAutoKill(true);
        }

        private void StartShakeChick()
        {
            // Any running shake is stopped first so that shakes don't stack; Complete snaps it to
            // its end state before it is killed.
            StopChickShake();
            if (ChickTran == null)
                return;
            // Shakes with vibrato 10, randomness 90 and no snapping.
            ShakeTween = ChickTran.DOShakePosition(ShakeTime, ShakeStrength, 10, 90f, false).SetAutoKill(true);
        }

        private void StopChickShake()
        {
            if (ShakeTween != null && ShakeTween.IsPlaying())
            {
                ShakeTween.Complete();
                DOTween.Kill(ShakeTween);
            }
        }

        private void PlayChickFaceOff(bool bPlay)
        {
            ExpressionImage.enabled = bPlay;
        }

        private void SetChickScale(int clickCount)
        {
            // A zero divisor is replaced by 1 so that the scale stays finite.
            if (ScaleSizePerClick == 0)
                ScaleSizePerClick = 1;
            // Scale grows linearly from 1: at 50 clicks per step, 25 clicks give 0.5 and a scale
            // of 1.5.
            float fScale = clickCount / ScaleSizePerClick;
            ChickTran.localScale = new Vector3(1 + fScale, 1 + fScale, 1);
        }

        private void PlayWing()
        {
            // Each wing restarts from the beginning on every click, and any missing wing is
            // skipped.
            if (LeftWing != null)
            {
                LeftWing.ResetToBeginning();
                LeftWing.PlayForward();
            }
            if (RightWing != null)
            {
                RightWing.ResetToBeginning();
                RightWing.PlayForward();
            }

        }
	}

	/// <summary>
	/// クイズゲーム
	/// </summary>
	public class LittleGameFastQuiz : LittleGameBase
	{
        [Header("Quiz")]
        public GameObject Container;
        public UGui.QuizCardIcon QuizIcon;
        public Text TextQuiz;
        public Image Background;
        public CanvasGroup TextCg;
        public CanvasGroup CardCg;

        [Header("VelnefenSpace")]
        public RectTransform VelnefenRoot;
        public Image ImageFaceOff;
        public RectTransform TranBubble;
        public CanvasGroup BubbleCg;
        public EnumText EnumBubble;

        /// <summary>
        /// Built in GameInit's transition callback; the card with IconIndex 0 is the correct one.
        /// </summary>
        protected List<UGui.QuizCardIcon> Icons;
		protected List<string> mIconValue;
        /// <summary>
        /// Created on first use, so SetParam can fill it before anything else has set it up.
        /// </summary>
        protected List<string> IconValue { get { return mIconValue ?? (mIconValue = new List<string>()); } }

		/// <summary>
		/// Set true each round and cleared only by a card click, so GameEnd can tell a timeout from
		/// an answer.
		/// </summary>
		private bool IsTimesUp;
        /// <summary>
        /// Picks the side that Velnefen slides in from in ProcessEnding.
        /// </summary>
        private bool IsVelnefenAtRight;
        public float VelnefenMoveTime = 0.3f;

        void OnDestroy()
        {
            Icons = null;
        }
		public override void GameInit(LittleGamePanel inPanel)
		{
			base.GameInit(inPanel);

			IsTimesUp = true;
            IsVelnefenAtRight = true;
            RootPanel.BlackBGActive(false);
			RootPanel.ShowTimeBar();
            RootPanel.ShowHintMessage();
            RootPanel.SetGameHintMessage(eLittleHintType.FastQuiz);
            RootPanel.SetTapImageActive(false);

            // The game hides itself and the hint panel, and shows them again only at the end of
            // the full-screen transition, once the cards exist.
            Singleton<AudioSingleton>.Instance.BGMKill(2f);
            RootPanel.ShowHintPanel(false);
            UIHelper.SetActive(this, false);
            FullScreenPanel lPanel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel", null);
            if (lPanel != null)
            {
                lPanel.PlayTransition(0.3f, FullScreenPanel.eFullScreenPattern.Chrysanthemum, () =>
                {
                    // Cards take IconValue in order, so IconValue[0] becomes the card with
                    // IconIndex 0, the one judged correct.
                    Icons = Container.GetComponentsInChildren(QuizIcon, IconValue.Count);
                    for (int i = 0; i < Icons.Count; i++)
                    {
                        Icons[i].SetData(IconValue[i]);
                        Icons[i].IconIndex = i;
                        Icons[i].SetButtonInteractive(false);
                        Icons[i].ShowHideFrame(false);
                    }
                    // Moving each card to a random sibling index shuffles the on-screen order
                    // without changing IconIndex.
                    for (int i = 0; i < Icons.Count; i++)
                    {
                        Icons[i].transform.SetSiblingIndex(UnityEngine.Random.Range(0, Icons.Count));
                    }
                    // Zero durations hide the text, cards and bubble at once.
                    ShowQuizText(false, 0f);
                    ShowCards(false, 0f, 0f);
                    ShowBubble(false, 0f, 0f);
                    UIHelper.SetActive(VelnefenRoot, false);

                    RootPanel.ShowHintPanel(true);
                    UIHelper.SetActive(this, true);
                });
            }
        }

		protected override void SetParam(JSONObject inParam)
        {
            base.SetParam(inParam);
			UIHelper.SetText(TextQuiz, inParam.GetStrValue(ParamDescKey));
            // Cleared before the "StringList" entries are added, so strings don't pile up across
            // rounds.
            IconValue.Clear();
            if (inParam.HasField(ParamStringKey))
            {
                JSONObject lJSONObject = inParam[ParamStringKey];
                for (int i = 0; i < lJSONObject.Count; i++)
                {
                    IconValue.Add(lJSONObject[i].str);
                }

            }
            // The background sprite loads asynchronously into the Background image.
            ManagerBundle.GameBundle.GetSpriteAsync(inParam.GetStrValue(ParamBackgroundKey), E_BundleKind.Chapters, Background);

        }

		public override void GameStart()
		{
			// IsPlaying gates OnCardClicked, so cards count only during play.
			IsPlaying = true;
            Singleton<AudioSingleton>.Instance.PlayBGM(PlayingBgm, false);
            // On timeout, GameEnd runs with IsTimesUp still true and MyResult still Bad.
            RootPanel.PlayTimeBar(Duration, GameEnd);
            for (int i  =0;  i < Icons.Count; i++)
            {
                Icons[i].SetButtonInteractive(true);

            }
            ShowQuizText(true, 0.2f);
            ShowCards(true, 0.25f, 0.25f);
            RootPanel.ShowHintMessage(false);
        }

		protected override void GameEnd()
		{
			// IsPlaying is cleared first so that no further card clicks are accepted.
			IsPlaying = false;
			RootPanel.StopTimeBar();
            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].SetButtonInteractive(false);
            }
            
            // Bubble text index: 0 on timeout, a random 1 to 3 after a Perfect answer, and 4 to 6
            // after a wrong one, since Random.Range excludes its int maximum.
            UIHelper.SetEnum(EnumBubble, IsTimesUp ? 0 : MyResult == eLittleGameResult.Perfect ? UnityEngine.Random.Range(1, 4) : UnityEngine.Random.Range(4, 7));
            Singleton<AudioSingleton>.Instance.BGMKill(2f);

            if (IsTimesUp)
            {
                Singleton<AudioSingleton>.Instance.Play(TimesUpSfx);
            }
            SetFaceOff(MyResult == eLittleGameResult.Perfect);

            // The end callback fires from ProcessEnding after the slide-in, not here.
            StartCoroutine(ProcessEnding());
		}

        IEnumerator ProcessEnding()
        {
            UIHelper.SetActive(VelnefenRoot, true);
            // A zero-duration move puts Velnefen at local x 750 on the chosen side; the scales
            // mirror both Velnefen and the bubble for the left side.
            VelnefenRoot.DOLocalMoveX(750f * (IsVelnefenAtRight ? 1f : -1f), 0f);
            VelnefenRoot.localScale = new Vector3((IsVelnefenAtRight ? 1f : -1f), 1f, 1f);
            TranBubble.localScale = new Vector3((IsVelnefenAtRight ? 1f : -1f), 1f, 1f);
            // Waits a frame so the placement applies before the relative slide starts.
            yield return new WaitForEndOfFrame();
            // Slides 335 relative toward the middle; coming from the right it ends at 750 − 335 =
            // 415.
            VelnefenRoot.DOLocalMoveX(335f *(IsVelnefenAtRight ?  -1f : 1f), VelnefenMoveTime).SetRelative();
            yield return new WaitForSeconds(VelnefenMoveTime);

            ShowBubble(true, 0.3f);
            RootPanel.ShowTimeBar(false);

            bool lVictory = MyResult == eLittleGameResult.Perfect;
            Singleton<AudioSingleton>.Instance.Play(lVictory ? WinSfx : LoseSfx);

            // The base end callback runs last, after the bubble and the sound.
            base.GameEnd();
        }

        public override void ClosePanel()
		{
            // Switches the BGM back to the default before the game hides.
            Singleton<AudioSingleton>.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2f);
            gameObject.SetActive(false);
        }

        public override int GetValue()
		{
			return 0;
		}

		public void OnCardClicked(UGui.QuizCardIcon inIcon)
		{
			// Ignored outside play, such as before GameStart or after GameEnd.
			if (!IsPlaying)
				return;
			UGui.UIAudioHelper.Play(UGui.eAudioType.Select);
			RootPanel.PlayClickVfx();
			// Marks the round as answered so GameEnd doesn't treat it as a timeout.
			IsTimesUp = false;

			// Only the card built from IconValue[0] counts as correct.
			bool lSuc = inIcon.IconIndex == 0;
            inIcon.SetHintAnswer(lSuc);          
            for (int i = 0; i < Icons.Count; i++)
            {
                if( Icons[i] != inIcon)
                    Icons[i].ShowHideFrame(true);
            }
            // With 4 icons, a clicked card at sibling index 1 gives 1 < 2 and Velnefen comes from
            // the right; at index 2 or 3 it comes from the left.
            for (int i = 0; i < Container.transform.childCount; i++)
            {
                if( Container.transform.GetChild(i) == inIcon.transform)
                {
                    // A card in the first half of the sibling order sets Velnefen to come in from the
                    // right, otherwise from the left.
                    IsVelnefenAtRight = i < Icons.Count / 2;
                    break;
                }
            }

            // The result is set before GameEnd so that the bubble text, face and sound use it.
            MyResult = (lSuc ? eLittleGameResult.Perfect : eLittleGameResult.Bad);
            GameEnd();
        }

        private void ShowQuizText(bool bShow, float inDuration)
		{
			if (TextCg == null)
				return;
			// A zero duration changes visibility at once.
			if (bShow)
				TextCg.FadeIn(inDuration);
			else
				TextCg.FadeOut(inDuration);
		}
        private void ShowCards(bool bShow, float inDuration, float inDelay = 0)
        {
            if (TextCg == null)
                return;
            if (bShow)
                CardCg.FadeIn(inDuration, inDelay);
            else
                CardCg.FadeOut(inDuration, inDelay);
        }

        private void ShowBubble(bool bShow, float inDuration, float inDelay = 0)
        {
            if (TextCg == null)
                return;
            if (bShow)
                BubbleCg.FadeIn(inDuration , inDelay);
            else
                BubbleCg.FadeOut(inDuration, inDelay);
        }
        private void SetFaceOff(bool bWin)
        {
            // Loads the win or lose face sprite into ImageFaceOff asynchronously.
            ManagerBundle.GameBundle.GetSpriteAsync(bWin ? "10014" : "10013", E_BundleKind.Characters, ImageFaceOff);
        }
	}
}
