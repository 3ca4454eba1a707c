/*
 * A three-lane runner minigame in which vertical drags move the character between lanes while toys
 * travel toward it. GameInit resets state and plays a screen transition. The transition's callback
 * builds the character and enters the Start phase. GameStart starts the timer and chains the
 * Start, Middle and Ending phases through Invoke. Each phase's SpeedSetting entry sets speeds and
 * how many good and bad toys remain, and Update spaces their spawns evenly over that phase. Toys
 * that reach the character arrive through the Parkour enter event at OnToyEnter, which changes
 * NowMatch. GameEnd runs on timer expiry or on reaching PerfectValue, grades the result and delays
 * the base end by one second.
 */
using Obrivel;
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Util;
using DG.Tweening;
using System.Collections;

namespace ZalviMex
{
    public class LittleGameParkour : LittleGameBase
    {
        /// <summary>
        /// Values index TrackList and ItemTrackList, so both lists must be ordered top, middle,
        /// down.
        /// </summary>
        public enum eParkourTrack
        {
            Top = 0,
            Middle = 1,
            Down = 2,
        }

        /// <summary>
        /// Values index SpeedSetting, so it needs four entries, including Over, for SetStatus.
        /// </summary>
        public enum eParkourStatus
        {
            Start = 0,
            Middle = 1,
            Ending = 2,
            Over = 3,
        }

        /// <summary>
        /// Shows the current score out of PerfectValue, for example "3/10".
        /// </summary>
        public const string ScoreFormat = "{0}/{1}";

        public Image Background;
        public ImageBackground LoopBg;
        public GameObject ControlMask;
        /// <summary>
        /// Minimum vertical pointer delta per drag event, in screen pixels, that counts as a lane
        /// change.
        /// </summary>
        public float DragDeltaThreshold = 5;
        public Text TextScore;
        public Image ImageTarget;
        public List<ParkourSpeedSetting> SpeedSetting;
        public CanvasGroup TutorialCg;

        [Header("Character setup")]
        public Renderer MyRenderer;
        public SkeletonAnimation SAnim;
        public Transform ChracterTran;
        public List<Transform> TrackList;
        public ParkourUnit Parkour;
        /// <summary>
        /// Chance passed to BattleHelper.RandomRange100 each spawn tick; on success an extra toy
        /// spawns in a different lane.
        /// </summary>
        public int ExtraRate = 10;
        public MaterialFlash FlashUI;

        public float MovingTime = 0.5f;
        public Ease MovingEase = Ease.OutSine;
        public float RunningTimeScale = 1.5f;
        public float JumpTimeScale = 1f;
        public float JumpHeight = 1f;
        
        [Header("Toy setup")]
        public GameObject ToyRoot;
        public List<GameObject> ToyList;
        public List<Transform> ItemTrackList;
        public float ToySpeed = 5f;
        /// <summary>
        /// Offset added to a spawn lane's world position to give each toy its target.
        /// </summary>
        public Vector3 Destinaion;

        public GameObject PlusVfx;
        public float PlusVfxTime = 0.3f;
        
        protected List<string> mIconValue;
        protected List<string> IconValue
        {
            get
            {
                // Created lazily so SetParam can Clear it even on the first call.
                return mIconValue == null ? (mIconValue = new List<string>()) : mIconValue;
            }
        }

        /// <summary>
        /// Thresholds come from Values: index 2 is the perfect target, which is also the displayed
        /// maximum and the early-end point; index 0 is great and index 1 is good.
        /// </summary>
        protected int PerfectValue { get { return Values[2]; } }
        protected int GreatValue { get { return Values[0]; } }
        protected int GoodValue { get { return Values[1]; } }

        /// <summary>
        /// IntList holds the base good and bad toy counts; missing entries count as zero.
        /// </summary>
        protected int PlusItemCount { get { return IntList.Count > 0 ? IntList[0] : 0; } }
        protected int BadItemCount { get { return IntList.Count > 1 ? IntList[1] : 0; } }

        //Result
        public int CharacterId { get; protected set; }
        public int LotteryId { get; protected set; }
        private int NowMatch;

        //Moving
        private eParkourTrack NowTrack;
        private eParkourStatus NowStatus;
        private bool bMoving;
        private bool bJumping;
        private bool bEverDrag;
        /// <summary>
        /// Realtime moment when the next spawn tick may run, unaffected by Time.timeScale.
        /// </summary>
        private float mSpawnAvaliable;
        /// <summary>
        /// Kept so a new score punch can complete the previous one first, returning the text to its
        /// base scale instead of stacking.
        /// </summary>
        private Tweener mScoreTween;
        private int mRemainGood;
        private int mRemainBad;
        private float mSpawnInterval;
       
        void OnDestroy()
        {
            if (Parkour != null)
                Parkour.UnRegisterEnterEvent(new DelegateParkourToy(OnToyEnter));
            mScoreTween = null;
        }

        void Start()
        {
            if (Parkour != null)
                Parkour.RegisterEnterEvent(new DelegateParkourToy(OnToyEnter));
        }

        void Update()
        {
            // Runs every frame but returns at once unless playing and the spawn interval has
            // passed.
            ProcessToySpawn();
        }

        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
            LotteryId = 0;
            NowMatch = 0;
            NowTrack = eParkourTrack.Middle;
            bMoving = false;
            bJumping = false;
            bEverDrag = false;
            // Snaps the character to the middle lane with no tween.
            SetToTrack(eParkourTrack.Middle);
            UIHelper.SetActive(ControlMask, false);
            SetScore(0);
            ShowTutorial(true, 0f);
            // Lets the first spawn tick happen as soon as play begins.
            mSpawnAvaliable = Time.realtimeSinceStartup;
            RootPanel.BlackBGActive(false);
            RootPanel.ShowTimeBar(true);
            RootPanel.SetTapImageActive(false);
            RootPanel.SetGameHintMessage(eLittleHintType.Parkour);
            RootPanel.ShowHintMessage(true);
            RootPanel.ShowHintPanel(false);
            // The game stays hidden until the transition callback re-enables it with the character
            // built.
            UIHelper.SetActive(this, false);
            FullScreenPanel fp = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (fp != null)
            {
                fp.PlayTransition(0.4f, FullScreenPanel.eFullScreenPattern.BlackParticle, delegate 
                {
                    SetupCharacter();
                    UIHelper.SetSort(MyRenderer, RootPanel.PanelCanvas, 1);
                    SetStatus(eParkourStatus.Start);
                    RootPanel.ShowHintPanel(true);
                    UIHelper.SetActive(this, true);
                });
            }
        }

        protected override void SetParam(JSONObject inParam)
        {
            base.SetParam(inParam);
            IconValue.Clear();
            // Index 0 of this string array is the good-toy icon and target image and index 1 is
            // the bad-toy icon; GetToyIcon needs both.
            if (inParam.HasField(ParamStringKey))
            {
                var StrArray = inParam[ParamStringKey];
                for (int i = 0; i < StrArray.Count; ++i)
                    IconValue.Add(StrArray[i].str);
            }

            if (Background != null)
            {
                string path = ManagerInfo.LoopBgPath + inParam.GetStrValue(ParamBackgroundKey);
                Background.sprite = Resources.Load<Sprite>(path);
            }

            if (ImageTarget != null && IconValue.Count > 0)
            {
                string path = ManagerInfo.EventUnitPath + IconValue[0];
                ImageTarget.sprite = Resources.Load<Sprite>(path);
            }

            CharacterId = inParam.GetIntValue(ParamCharacterKey);
        }

        public override void GameStart()
        {
            IsPlaying = true;
            // The time bar calls GameEnd when Duration runs out.
            RootPanel.PlayTimeBar(Duration, GameEnd);
            RootPanel.ShowHintMessage(false);
            UIHelper.SetActive(ControlMask, true);
            // The Start phase lasts Duration × StatusRate of entry 0; for example, 30 s × 0.3
            // gives 9 s before Middle.
            Invoke("SetStatusToMiddle", Duration * SpeedSetting[0].StatusRate);
        }

        protected override void GameEnd()
        {
            IsPlaying = false;
            // Cancels pending phase switches so an early finish is not followed by a speed change
            // after Over.
            CancelInvoke();
            // Over applies its speeds but skips the spawn recount in SetStatus.
            SetStatus(eParkourStatus.Over);

            //Battle result.
            if (NowMatch >= PerfectValue)
            {
                // Grades are checked from highest to lowest so a score meeting several thresholds
                // gets the best one; GetValue returns LotteryId 4 to 1.
                LotteryId = 4;
                MyResult = eLittleGameResult.Perfect;
            }
            else if (NowMatch >= GreatValue)
            {
                LotteryId = 3;
                MyResult = eLittleGameResult.Great;
            }
            else if (NowMatch >= GoodValue)
            {
                LotteryId = 2;
                MyResult = eLittleGameResult.Good;
            }
            else
            {
                LotteryId = 1;
                MyResult = eLittleGameResult.Bad;
            }

            RootPanel.StopTimeBar();
            RootPanel.SetTapImage(MyResult);
            RootPanel.ScoreShowing();

            UIHelper.SetActive(ControlMask, false);

            bool IsWin = !(MyResult == eLittleGameResult.Bad);
            PlayAnimation(IsWin ? E_Anim.Happy : E_Anim.Sad, 1, inCallback: null, bLoop: true);

            //Play sfx.
            Singleton<AudioSingleton>.Instance.Play(IsWin ? WinSfx : LoseSfx, 0f);

            //Make sure Sfx & anim complete
            StartCoroutine(DelayGameEnd(1f));
        }

        IEnumerator DelayGameEnd(float inSec)
        {
            yield return new WaitForSeconds(inSec);
            // The base end runs after the delay so the result animation and sound can finish
            // first.
            base.GameEnd();
        }

        public override void ClosePanel()
        {
            gameObject.SetActive(false);
        }

        public override int GetValue()
        {
            return LotteryId;
        }

        //Call by inspector
        public void OnDraging(BaseEventData eventData)
        {
            // The cast assumes a pointer event, as sent by an EventTrigger drag entry.
            PointerEventData pe = (PointerEventData)eventData;
            float delta = pe.delta.y;

            // Each qualifying drag event tries one step; steps made during a move are ignored, so
            // a long drag can step again only after MovingTime.
            if (Mathf.Abs(delta) < DragDeltaThreshold)
                return;

            // A positive screen-space y delta is upward, toward lower track indices.
            if (delta > 0)
                RunToUp();
            else
                RunToDown();

            if (!bEverDrag)
            {
                ShowTutorial(false, 0.5f);
                bEverDrag = true;
            }
        }

        private void RunToUp()
        {
            // A track index at or below Top means the character is already in the top lane.
            if (bMoving || bJumping || (int)NowTrack <= (int)eParkourTrack.Top)
                return;

            if (NowTrack == eParkourTrack.Middle)
                MoveToTrack(eParkourTrack.Top);
            else if (NowTrack == eParkourTrack.Down)
                MoveToTrack(eParkourTrack.Middle);
        }

        private void RunToDown()
        {
            if (bMoving || bJumping || NowTrack == eParkourTrack.Down)
                return;

            if (NowTrack == eParkourTrack.Middle)
                MoveToTrack(eParkourTrack.Down);
            else if (NowTrack == eParkourTrack.Top)
                MoveToTrack(eParkourTrack.Middle);
        }

        private void Jump()
        {
            if (bMoving || bJumping)
                return;

            bJumping = true;
            // bJumping blocks lane changes until the jump animation's completion callback clears
            // it.
            PlayAnimation(E_Anim.Jump, JumpTimeScale, VelnefenCompleteJump, false);
        }

        private void SetTimeScale(float inValue)
        {
            if (SAnim != null)
                SAnim.SetTimeScale(inValue);
        }

        private void PlayAnimation(E_Anim inAnim, float inTimeScale = 1f, Action inCallback = null, bool bLoop = true)
        {
            if (SAnim != null)
                SAnim.PlayAnim(ManagerInfo.Animation(inAnim), inTimeScale, inCallback, bLoop);
        }

        private void SetToTrack(eParkourTrack inTrack)
        {
            if (ChracterTran == null)
                return;

            if (TrackList == null || TrackList.Count <= (int)inTrack)
                return;

            ChracterTran.position = TrackList[(int)inTrack].position;
        }

        private void MoveToTrack(eParkourTrack inTrack)
        {
            if (ChracterTran == null)
                return;

            // bMoving blocks further drags until VelnefenMovingComplete runs at the end of the
            // tween.
            bMoving = true;
            // NowTrack switches to the target at the start of the tween, so the next lane check
            // uses the destination.
            NowTrack = inTrack;
            ChracterTran.DOMove(TrackList[(int)inTrack].position, MovingTime).SetEase(MovingEase).OnComplete(VelnefenMovingComplete);
        }

        private void VelnefenMovingComplete()
        {
            bMoving = false;
        }

        private void VelnefenCompleteJump()
        {
            bJumping = false;
            PlayAnimation(E_Anim.Run, RunningTimeScale);
        }

        void SetScore(int inValue)
        {
            //Update UI
            int showing = Mathf.Clamp(inValue, 0, inValue);
            UIHelper.SetText(TextScore, string.Format(ScoreFormat, showing, PerfectValue));

            if (mScoreTween != null)
                mScoreTween.Complete();

            // Two yoyo loops grow the text to 1.2 and back, 0.4 s in total.
            mScoreTween = TextScore.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
        }

        public void OnToyEnter(ParkourToy inToy)
        {
            // Toys arriving after play stops are ignored and left for their own handling.
            if (inToy == null || !IsPlaying)
                return;

            int score = GetToyScore(inToy.GetToyType());
            NowMatch += score;
            // Keeps NowMatch at zero or above, so a bad toy at 0 leaves 0 but still triggers the
            // flash.
            NowMatch = Mathf.Clamp(NowMatch, 0, NowMatch);
            SetScore(NowMatch);

            // Without FlashUI, a bad toy falls to the text effect and shows "-1".
            if (score < 0 && FlashUI != null)
                FlashUI.Run();
            else
            {
                //Plus vfx.
                GameObject go = Singleton<VisualEffectSingleton>.Instance.Play(PlusVfx, inToy.transform.position);
                if (go != null)
                {
                    // Reparents while keeping the world position, so the effect stays where the
                    // toy was hit.
                    go.transform.SetParent(transform, true);
                    var HUD = go.GetComponent<VFXTextHUD>();
                    if (HUD != null)
                        HUD.PlayText((score >= 0 ? "+" : string.Empty) + score, PlusVfxTime, go.transform.position);
                }
            }

            //Destroy
            inToy.DestroyMe(true);

            // Reaching the perfect target ends the game before the timer runs out.
            if (NowMatch >= PerfectValue)
                GameEnd();
        }

        private void ProcessToySpawn()
        {
            if (!IsPlaying)
                return;

            if (Time.realtimeSinceStartup < mSpawnAvaliable)
                return;
            
            // The next tick is scheduled before the remaining-count check, so ticks keep their
            // spacing even when nothing is left to spawn.
            mSpawnAvaliable = Time.realtimeSinceStartup + mSpawnInterval;
            bool IsSpawn = mRemainBad + mRemainGood > 0;

            if (!IsSpawn)
                return;
            
            // The integer Random.Range excludes its upper bound, giving lanes 0 to 2.
            eParkourTrack TrackA = (eParkourTrack)UnityEngine.Random.Range(0, (int)eParkourTrack.Down + 1);
            // Good when a roll in [0, good+bad) is below the remaining good count, otherwise bad.
            // With 6 good and 2 bad, rolls 0..5 give good (6 of 8).
            eParkourToyType ToyType = UnityEngine.Random.Range(0, mRemainGood + mRemainBad) < mRemainGood ? eParkourToyType.Goal : eParkourToyType.BadStuff;
            // Each type is chosen with odds equal to its remaining share: with 6 good and 2 bad,
            // rolls 0 to 5 give good, which is 6 out of 8.
            SpawnToy(TrackA, ToyType);

            if (ToyType == eParkourToyType.Goal)
                mRemainGood--;
            else if (ToyType == eParkourToyType.BadStuff)
                mRemainBad--;
            
            if (BattleHelper.RandomRange100(ExtraRate))
            {
                // The extra toy's type is cast from 1 or 2 with equal odds and does not reduce the
                // remaining counts.
                ToyType = (eParkourToyType)(UnityEngine.Random.Range(0, 2) > 0 ? 1 : 2);
                SpawnToy(GetTrackExceptSpecifyTack(TrackA), ToyType);
            }
        }

        private void SpawnToy(eParkourTrack inTrack, eParkourToyType inType)
        {
            int Track = (int)inTrack;
            int Type = (int)inType;

            // Out-of-range lane or type indices skip the spawn silently.
            if (Track >= ItemTrackList.Count || Type >= ToyList.Count)
                return;

            Transform TrackTran = ItemTrackList[Track];
            GameObject Toy = ToyList[Type];
            if (Toy == null || TrackTran == null)
                return;

            GameObject TempTroy = ObjectPoolManager.CreatePooled(Toy, TrackTran.position, Quaternion.identity);
            if (TempTroy == null)
            {
                Debug.LogWarning("Spawn toy failed: " + inTrack + inType);
                return;
            }
            
            TempTroy.transform.SetParent(TrackTran, true);
            TempTroy.transform.localScale = Vector3.one;
            var Dest = TrackTran.position + Destinaion;

            // This local shadows the Parkour field.
            var Parkour = TempTroy.GetComponent<ParkourToy>();
            if (Parkour != null)
            {
                Parkour.Refresh(GetToyIcon(inType));
                Parkour.SetDestination(Dest, ToySpeed);
            }
        }

        private string GetToyIcon(eParkourToyType inType)
        {
            switch (inType)
            {
                case eParkourToyType.Goal:
                    return IconValue[0];
                case eParkourToyType.BadStuff:
                    return IconValue[1];
                default:
                    return string.Empty;
            }   
        }

        private int GetToyScore(eParkourToyType inType)
        {
            int Score = 0;
            switch (inType)
            {
                case eParkourToyType.Goal:
                    Score = 1;
                    break;
                case eParkourToyType.BadStuff:
                    Score = -1;
                    break;
                case eParkourToyType.None:
                default:
                    break;
            }

            return Score;
        }

        private void SetStatus(eParkourStatus inStatus)
        {
            var Setting = SpeedSetting[(int)inStatus];
            SetTimeScale(Setting.RunningTimeScale);
            SetBackgroundSpeed(Setting.BgSpeed);
            ToySpeed = Setting.ToySpeed;
            SetToysSpeed(ToySpeed);

            if (inStatus != eParkourStatus.Over)
            {
                // For example, with 10 good, 5 bad and ToyAmount 0.3 this gives ceil(3) = 3 good
                // and ceil(1.5) = 2 bad. With Duration 30, StatusRate 0.3 and StatusExtra 1,
                // LastTime is 8 s, so one toy spawns every 8 / 5 = 1.6 s.
                mRemainGood = Mathf.CeilToInt(PlusItemCount * Setting.ToyAmount);
                mRemainBad = Mathf.CeilToInt(BadItemCount * Setting.ToyAmount);
                float LastTime = Duration * Setting.StatusRate - Setting.StatusExtra;
                mSpawnInterval = LastTime / (mRemainGood + mRemainBad);
            }
        }

        private void SetToysSpeed(float inSpeed)
        {
            // Updates toys already on screen so they match the new phase speed.
            ParkourToy[] AllToys = FindObjectsOfType<ParkourToy>();
            for (int i = 0; i < AllToys.Length; ++i)
                AllToys[i].MySpeed = inSpeed;
        }

        private void SetStatusToMiddle()
        {
            SetStatus(eParkourStatus.Middle);
            // The Middle phase length comes from entry 1; Ending then runs until the timer ends.
            Invoke("SetStatusToFinal", Duration * SpeedSetting[(int)eParkourStatus.Middle].StatusRate);
        }

        private void SetStatusToFinal()
        {
            SetStatus(eParkourStatus.Ending);
        }

        private void SetBackgroundSpeed(float inSpeed)
        {
            if (LoopBg != null)
                LoopBg.MoveSpeed = inSpeed;
        }

        private eParkourTrack GetTrackExceptSpecifyTack(eParkourTrack inSpecify)
        {
            eParkourTrack Random = (eParkourTrack)UnityEngine.Random.Range(0, (int)eParkourTrack.Down + 1);
            // Redraws until a different lane comes up; with three lanes this averages 1.5 draws.
            while (Random == inSpecify)
                Random = (eParkourTrack)UnityEngine.Random.Range(0, (int)eParkourTrack.Down + 1);
            return Random;
        }

        private void ShowTutorial(bool bShow, float inTime)
        {
            if (TutorialCg == null)
                return;

            if (bShow)
                TutorialCg.FadeIn(inTime, 0);
            else
                TutorialCg.FadeOut(inTime, 0);
        }

        private void SetupCharacter()
        {
            if (SAnim == null)
                return;

            // Uses the saved character if one exists, otherwise builds a fresh unitCharacter from
            // CharacterId.
            var Character = ManagerSave.Player.FindCharacter(CharacterId);
            if (Character == null)
            {
                var Temp = ManagerData.GameData.GetCharacter(CharacterId);
                if (!Temp.Enable)
                    Temp = ManagerData.GameData.GetCharacter(10001);

                Character = new unitCharacter();
                Character.Character_SetInfo(CharacterId);
            }

            var ArtSource = unitCharacterHelper.CosplayArtSource(Character);
            //Must same as AnimStateHandler.cs
            SAnim.Init(ArtSource.Module.SData, ArtSource.Module.SkinName, "Idle", true);
            PlayAnimation(E_Anim.Run, RunningTimeScale);
        }
    }
}
