/*
 * Runs a side-scrolling rescue mini-game where the player taps to jump over barriers while a
 * captain dog chases and an NPC waits in a cage. GameInit resets state, sorts renderers and plays
 * a screen transition, and ProcessBeginning then plays the intro and tutorial before play starts.
 * During play, Update drives timed barrier spawns and captain runs, and each barrier the player's
 * ParkourUnit enters counts one hit. GameEnd picks the outcome from the hit count and hands off to
 * ProcessEnding, which plays the rescue or capture scene before calling the base GameEnd. The same
 * IsPlaying flag gates jumping, hit counting and spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obrivel;
using DG.Tweening;
using UGui;
using Util;

namespace ZalviMex
{
public class LittleGameSaveDog : LittleGameBase
{
	public const string ScoreFormat = "{0}/{1}";
	/// <summary>
	/// Used once at least one hit is recorded, so the current hit count turns red.
	/// </summary>
	public const string ScoreFormatNew = "<color=#E84C3D>{0}</color>/{1}";

	[Header("Config")]
	public Image Background;
	public ImageBackground LoopBg;
	public GameObject ControlMask;
	public GameObject ScoreRoot;
	public Text TextScore;
	public List<ParkourSpeedSetting> SpeedSetting;
	[Header("Character setup")]
	public Renderer CharacterRenderer;
	public SkeletonAnimation SAnim;
	public Transform CharacterRoot;
	public Transform CharacterTran;
	public Transform TrackList;
	public Ease JumpEase;
	public ParkourUnit Parkour;
	public ParkourUnit ParkourCaptain;
	public MaterialFlash CharacterFlash;
	[Header("Barrier setup")]
	public GameObject BarrierRoot;
	public GameObject BarrierPrefab;
	public Transform BarrierStartTran;
	public Vector3 Destinaion;
	[Header("Dog Captain")]
	public SkeletonAnimationBehavior CaptainBehavior;
	public Renderer CaptainRender;
	public SkeletonAnimation CaptainAnim;
	public PetChatScript CaptainChat;
	public float CaptainOffset;
	public Ease CaptainRunEase;
	[Header("Npc")]
	public SkeletonAnimationBehavior NpcBehavior;
	public Renderer NpcRender;
	public Transform CageRoot;
	public Transform CageTran;
	public PetChatScript NpcChat;
	public Canvas CageFrontCanvas;
	public Canvas CageBackCanvas;
	public float LeaveOffset;
	[Header("Position")]
	public Transform MiddleTran;
	public Transform CaptainStart;
	public Transform CaptainRun;
	public Transform CaptainShot;
	public Transform CaptainWin;
	public Transform MainStart;
	public Transform MainRun;
	public Transform NpcStart;
	public Transform MainAttack;
	public Transform CageFade;
	public Transform FightBackTop;
	public Transform FightBackDown;
	public Transform WinLeft;
	public Transform WinRight;
	public float BeginningSpeed; // Background speed.
	[Header("Tutorial")]
	public Canvas TutorialCanvas;
	public CanvasGroup TutorialCg;
	public CanvasGroup FingerCg;
	public Text TitleText;
	public Text DescriptionText;
	[Header("Audio")]
	public GameObject LaunghSfx;
	public GameObject WarningSfx;
	public GameObject KickCageSfx;
	public GameObject FightbackSfx;
	public GameObject YieldSfx;
	public GameObject HitSfx;
	public GameObject JumpSfx;
	public GameObject DontGoSfx;
	public GameObject CatchedSfx;

	/// <summary>
	/// Number of barriers the player has hit this round; reaching MatchCount loses the game.
	/// </summary>
	private int NowMatch;
	private bool bMoving;
	private bool bJumping;
	// Spawn Config
	private float mSpawnAvaliable;
	private float mSpawnInterval;
	private float mSpawnRandom;
	// Effect section
	private Tweener mScoreTween;
	// Captain setting
	private float mEndingTime;
	private float mCaptaionInterval;
	private Tweener mCaptainTween;
	private bool bCaptainRunning;

	public float RunningTimeScale = 1.5f;
	public float JumpTimeScale = 1f;
	public float JumpHeight = 1f;
	public float JumpDelay = 0.2f;
	public float ToySpeed = 5f;
	public float PreEndingTime = 3f;
	public float RunLoopTime = 1f;
	public float CaptainShowupMin = 5f;
	public float CaptainShowupMax = 8f;
	public float BeginningDuration = 0.5f;
	public float CageFadeTime = 1f;

	public int CharacterId
	{
		get; protected set;
	}

	protected int MatchCount
	{
		get { return Values[2]; }
	}

	protected int NpcId
	{
		get { return Values[0]; }
	}

	void OnDestroy()
	{
		if (Parkour != null)
		{
			Parkour.UnRegisterEnterEvent(OnBarrierEnter);
		}
		if (ParkourCaptain != null)
		{
			ParkourCaptain.UnRegisterEnterEvent(OnBarrierEnterCaptain);
		}
		mScoreTween = null;
		mCaptainTween = null;
	}

	/// <summary>
	/// Both parkour units report barrier entries through these callbacks, and OnDestroy removes the
	/// same handlers.
	/// </summary>
	void Start()
	{
		if (Parkour != null)
		{
			Parkour.RegisterEnterEvent(OnBarrierEnter);
		}
		if (ParkourCaptain != null)
		{
			ParkourCaptain.RegisterEnterEvent(OnBarrierEnterCaptain);
		}
	}

	void Update()
	{
		ProcessBarrierSpawn();
	}

	public override void GameInit(LittleGamePanel inPanel)
	{
		base.GameInit(inPanel);

		NowMatch = 0;
		bMoving = false;
		bJumping = false;

		UIHelper.SetActive(ControlMask, false);
		SetScore(0);

		// Panel chrome stays hidden until ProcessBeginning turns the score, hint panel and time
		// bar back on.
		RootPanel.BlackBGActive(false);
		RootPanel.ShowTimeBar(false);
		RootPanel.SetTapImageActive(false);
		RootPanel.SetGameHintMessage(eLittleHintType.SaveDog);
		RootPanel.ShowHintMessage(false);

		SetupCharacter();
		SetNpc();
		SetBackgroundSpeed(0);
		// Sort everything.
		UIHelper.SetSort(CharacterRenderer, RootPanel.PanelCanvas, 1);
		UIHelper.SetSort(CaptainRender, RootPanel.PanelCanvas, 1);
		UIHelper.SetSort(NpcRender, RootPanel.PanelCanvas, 2);
		UIHelper.SetSort(CageFrontCanvas, RootPanel.PanelCanvas, 3);
		UIHelper.SetSort(CageBackCanvas, RootPanel.PanelCanvas, 1);
		UIHelper.SetSort(TutorialCanvas, RootPanel.PanelCanvas, 4);
		UIHelper.SetSort(CaptainChat.ChatCanvas, RootPanel.PanelCanvas, 3);
		UIHelper.SetSort(NpcChat.ChatCanvas, RootPanel.PanelCanvas, 3);

		RootPanel.SetAudoStart(false);
		RootPanel.ShowHintPanel(false);

		UIHelper.SetActive(ScoreRoot, false);
		// Stays hidden until the transition's completed callback re-enables it and places the
		// actors; the intro coroutine only starts when the transition closes.
		UIHelper.SetActive(this, false);
		UIHelper.SetActive(TutorialCg, false);

		UIHelper.SetActive(TitleText, false);
		UIHelper.SetActive(DescriptionText, false);
		ShowTutorial(false, 0);
		ShowFinger(false, 0);

		AudioSingleton.Instance.BGMKill(2f);

		FullScreenPanel fullScreen = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
		if(fullScreen != null)
		{
			fullScreen.PlayTransition(0.5f, FullScreenPanel.eFullScreenPattern.BlackParticle
				, ()=>
				{
					// Completed.
					UIHelper.SetActive(this, true);

					SetCaptainPosition(CaptainStart);
					SetNpcPosition(NpcStart);
					SetCharacterPosition(MainStart);
				}
				, ()=>
				{
					// Closed.
					StartCoroutine(ProcessBeginning());
				});
		}
	}

	protected override void SetParam(JSONObject inParam)
	{
		base.SetParam(inParam);

		CharacterId = inParam.GetIntValue(ParamCharacterKey);
	}

	public override void GameStart()
	{
		IsPlaying = true;
		mSpawnAvaliable = Time.realtimeSinceStartup;
		// First captain run comes CaptainShowupMin to CaptainShowupMax seconds in, 5 to 8 by
		// default.
		mCaptaionInterval = Time.realtimeSinceStartup + Random.Range(CaptainShowupMin, CaptainShowupMax);
		// Spawning stops PreEndingTime seconds before the clock runs out, so barriers still on
		// screen can clear before the round ends.
		mEndingTime = Time.realtimeSinceStartup + RootPanel.GamePlayTime - PreEndingTime;

		SetStatus();
		RootPanel.PlayTimeBar(Duration, GameEnd);
		UIHelper.SetActive(ControlMask, true);
		
		PlayAnimation(E_Anim.Run, RunningTimeScale);
		SetCaptainPosition(CaptainRun);
		// The captain's run plays 0.5 slower than the player's time scale.
		CaptainBehavior.PlayAction(E_Anim.Run, RunningTimeScale - 0.5f);

		AudioSingleton.Instance.PlayBGM(PlayingBgm);
	}

	protected override void GameEnd()
	{
		IsPlaying = false;
		UIHelper.SetActive(ControlMask, false);
		RootPanel.StopTimeBar();

		// Victory means the timer ran out with fewer than MatchCount hits. OnBarrierEnter calls
		// GameEnd early once the hits reach MatchCount, which makes this false.
		bool bVictory = NowMatch < MatchCount;
		// On victory the background keeps scrolling for the ending run. On a loss the background
		// and all toys freeze in place.
		if(bVictory)
		{
			MyResult = eLittleGameResult.Perfect;
			RootPanel.ShowTimeBar(false);
		}
		else
		{
			SetBackgroundSpeed(0);
			SetToysSpeed(0);
		}
		StartCoroutine(ProcessEnding(bVictory));
	}

	public override void ClosePanel()
	{
		gameObject.SetActive(false);
		AudioSingleton.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2f);
	}

	public override int GetValue()
	{
		return NowMatch;
	}

	/// <summary>
	/// The intro is one timed sequence: captain and NPC chat, the character charges forward, the
	/// tutorial title, description and finger appear, and then play starts. The tutorial stays up
	/// for 3.5 seconds after play starts.
	/// </summary>
	IEnumerator ProcessBeginning()
	{
		yield return new WaitForEndOfFrame();
		ShowChat(CaptainChat, "LittleGameRescue_Captain");
		CaptainBehavior.PlayAction(E_Anim.Charge);
		AudioSingleton.Instance.Play(LaunghSfx);
		yield return new WaitForSeconds(2);
		// Npc talk.
		ShowChat(NpcChat, "LittleGameRescue_Stray");
		yield return new WaitForSeconds(2);

		PlayAnimation(E_Anim.Charge);
		MoveCharacterPosition(MainRun.position, BeginningDuration);
		SetBackgroundSpeed(BeginningSpeed);
		// Captain and NPC shift by the same relative amount over the same duration as the
		// background, so they appear to scroll with it.
		CaptainBehavior.transform.DOLocalMoveX(BeginningSpeed, BeginningDuration).SetEase(Ease.Linear).SetRelative();
		NpcBehavior.transform.DOLocalMoveX(BeginningSpeed, BeginningDuration).SetEase(Ease.Linear).SetRelative();
		yield return new WaitForSeconds(BeginningDuration);

		SetBackgroundSpeed(0);
		UIHelper.SetActive(TutorialCg, true);
		ShowTutorial(true, 0.3f);
		yield return new WaitForSeconds(0.3f);

		AudioSingleton.Instance.Play(WarningSfx);
		UIHelper.SetActive(TitleText, true);
		yield return new WaitForSeconds(1);
		UIHelper.SetActive(DescriptionText, true);
		yield return new WaitForSeconds(1);
		ShowFinger(true, 0.3f);
		yield return new WaitForSeconds(1);
		UIHelper.SetActive(TitleText, false);
		UIHelper.SetActive(DescriptionText, false);
		yield return new WaitForSeconds(0.5f);

		UIHelper.SetActive(ScoreRoot, true);
		RootPanel.ShowHintPanel(true);
		RootPanel.StartPlayGame();
		RootPanel.ShowTimeBar(true);
		yield return new WaitForSeconds(3.5f);
		ShowTutorial(false, 0.5f);
	}

	IEnumerator ProcessEnding(bool bVictory)
	{
		yield return new WaitForEndOfFrame();
		if(bVictory)
		{
			AudioSingleton.Instance.Play(TimesUpSfx);
			PlayAnimation(E_Anim.Run, RunningTimeScale + 0.7f);
			MoveCharacterPosition(MainAttack.position, 2);
			float runToCageTime = 1f;
			ParkourSpeedSetting setting = SpeedSetting[0];
			// Background runs 50 below the first speed setting for the dash to the cage.
			float bgSpeed = setting.BgSpeed - 50;
			SetBackgroundSpeed(bgSpeed);
			Vector3 offsetPos = NpcStart.position;
			// The NPC starts to the right of NpcStart and slides back onto it over runToCageTime,
			// so it appears to scroll in with the background. The offset shrinks as the
			// background's speed magnitude grows.
			offsetPos.x += runToCageTime * (4544f / Mathf.Abs(bgSpeed));
			SetNpcPosition(offsetPos);
			NpcBehavior.transform.DOMove(NpcStart.position, runToCageTime).SetEase(Ease.Linear);

			yield return new WaitForSeconds(runToCageTime);
			PlayAnimation(E_Anim.Charge);
			SetBackgroundSpeed(0);
			yield return new WaitForSeconds(0.3f);

			PlayAnimation(E_Anim.Atk, 1, null, false);
			yield return new WaitForSeconds(0.7f);
			AudioSingleton.Instance.Play(KickCageSfx);

			// The cage slides to CageFade and tilts -45 degrees; it is deactivated one second
			// later.
			CageRoot.DOMove(CageFade.transform.position, CageFadeTime).SetEase(Ease.OutSine);
			CageRoot.DOLocalRotate(new Vector3(0, 0, -45), 0.3f).SetEase(Ease.OutSine);
			NpcBehavior.PlayAction(E_Anim.Idle);
			PlayAnimation(E_Anim.Idle);
			yield return new WaitForSeconds(1);

			UIHelper.SetActive(CageRoot, false);
			NpcBehavior.PlayAction(E_Anim.Run);
			PlayAnimation(E_Anim.Run);
			CharacterRotate(FightBackTop.position);

			float moveFightTime = 0.5f;
			NpcBehavior.DoMove(FightBackDown.position, moveFightTime, null, true);
			MoveCharacterPosition(FightBackTop.position, moveFightTime);
			CaptainBehavior.DoMove(MainRun.position, moveFightTime * 2, null, true);
			yield return new WaitForSeconds(moveFightTime);
			
			CharacterRotate(MiddleTran.position);
			NpcBehavior.PlayAction(E_Anim.Skill_01);
			PlayAnimation(E_Anim.Charge, 1, null, false);
			AudioSingleton.Instance.Play(FightbackSfx);
			yield return new WaitForSeconds(moveFightTime);
			
			CaptainBehavior.PlayAction(E_Anim.Debuff, 1, false);
			CaptainChat.ShowChatDuration = 1f;
			ShowChat(CaptainChat, "LittleGameRescue_Success");
			AudioSingleton.Instance.Play(YieldSfx);
			yield return new WaitForSeconds(1.33f);

			CaptainBehavior.PlayActionAndMove(E_Anim.Run, CaptainRun.position, 1, 1);
			yield return new WaitForSeconds(1f);
			
			NpcBehavior.PlayAction(E_Anim.Run, 1, false);
			NpcBehavior.DoMove(WinRight.position, moveFightTime, null, true);
			MoveCharacterPosition(WinLeft.position, moveFightTime);
			PlayAnimation(E_Anim.Run, 1, null, false);
			yield return new WaitForSeconds(moveFightTime);

			CharacterRotate(MiddleTran.position);
			NpcBehavior.RotateSkeletonDirection(MiddleTran.position);
			NpcBehavior.PlayAction(E_Anim.Win);
			PlayAnimation(E_Anim.Win);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			PlayAnimation(E_Anim.Weak);
			float captainMoveTime = 1;
			// Pausing the captain's patrol tween keeps it from moving the captain against the new
			// tween that runs to CaptainWin.
			if (mCaptainTween != null)
			{
				mCaptainTween.Pause();
			}
			Transform capTran = CaptainBehavior.transform;
			mCaptainTween = capTran.DOMoveX(CaptainWin.position.x, captainMoveTime).SetEase(CaptainRunEase);
			yield return new WaitForSeconds(captainMoveTime);
			
			CaptainBehavior.RotateSkeletonDirection(CharacterTran.position);
			CaptainBehavior.PlayAction(E_Anim.Charge);
			ShowChat(CaptainChat, "LittleGameRescue_Fail");
			AudioSingleton.Instance.Play(CatchedSfx);
			yield return new WaitForSeconds(1);
		}
		// Both branches end here, and the base GameEnd runs only after the ending scene has
		// played.
		RootPanel.SetTapImage(MyResult, false);
		RootPanel.ScoreShowing();
		AudioSingleton.Instance.BGMKill(2f);
		AudioSingleton.Instance.Play(bVictory ? WinSfx : LoseSfx);
		base.GameEnd();
	}

	void SetScore(int inValue)
	{
		// The text shows the hit count over MatchCount, for example 2/5, with the hit count in red
		// when it is above zero.
		int value = Mathf.Clamp(inValue, 0, inValue);
		UIHelper.SetText(TextScore, string.Format(inValue > 0 ? ScoreFormatNew : ScoreFormat, value, MatchCount));
		// Completing the previous pulse first snaps the scale back to its end value before a new
		// 1.2x yoyo pulse starts, so rapid hits don't stack scale changes.
		if(mScoreTween != null)
		{
			mScoreTween.Complete();
		}
		mScoreTween = TextScore.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
	}

	public void Jump()
	{
		// Taps are ignored mid-jump and outside play, so a jump can't be restarted in the air.
		if (bMoving || bJumping || !IsPlaying)
		{
			return;
		}

		bJumping = true;
		PlayAnimation(E_Anim.Jump, JumpTimeScale, CompleteJump, false);
		AudioSingleton.Instance.PlayPool(JumpSfx, 0, Random.Range(0.9f, 1.1f));
		if (CharacterTran != null)
		{
			// Each leg of the rise-and-fall yoyo lasts half the jump clip scaled by JumpTimeScale,
			// minus JumpDelay. For a 1.0 s clip at scale 1 with a 0.2 s delay, that is 0.3 s up
			// and 0.3 s down after the delay, 0.8 s in total. CompleteJump, run from the clip's
			// callback, clears bJumping.
			CharacterTran.DOMoveY(JumpHeight, 
				SAnim.GetAnimationDuration(ManagerInfo.Animation(E_Anim.Jump)) / 2 / JumpTimeScale - JumpDelay)
				.SetRelative().SetEase(JumpEase).SetLoops(2, LoopType.Yoyo).SetDelay(JumpDelay);
		}
	}

	private void SetTimeScale(float inValue)
	{
		if (SAnim != null)
		{
			SAnim.SetTimeScale(inValue);
		}
	}

	private void PlayAnimation(E_Anim inAnim, float inTimeScale = 1f, System.Action inCallback = null, bool bLoop = true)
	{
		if (SAnim != null)
		{
			SAnim.PlayAnim(ManagerInfo.Animation(inAnim), inTimeScale, inCallback, bLoop);
		}
	}

	/// <summary>
	/// Faces CharacterRoot toward a point by the sign of localScale.x. For example, a root at x=2
	/// aiming at x=0 gets a negative x scale, and a target to its right gets a positive one.
	/// </summary>
	private void CharacterRotate(Vector3 inDir)
	{
		if (CharacterRoot == null)
		{
			return;
		}
		bool bPlus = CharacterRoot.position.x > inDir.x;
		Vector3 scale = CharacterRoot.localScale;
		scale.x = Mathf.Abs(scale.x);
		scale.x *= bPlus ? -1 : 1;
		CharacterRoot.localScale = scale;
	}

	private void CompleteJump()
	{
		bJumping = false;
		PlayAnimation(E_Anim.Run, RunningTimeScale);
	}

	/// <summary>
	/// Each barrier counts once: its icon switches to the hit state and its collider is disabled.
	/// Hits arriving after the round ends are ignored.
	/// </summary>
	public void OnBarrierEnter(ParkourToy inToy)
	{
		if (inToy == null || !IsPlaying)
		{
			return;
		}
		ParkourBarrier barrier = inToy as ParkourBarrier;
		if (barrier == null)
		{
			return;
		}
		AudioSingleton.Instance.Play(HitSfx, 0, Random.Range(0.9f, 1.1f));
		barrier.SetIcon(1);
		barrier.EnableCollider(false);
		NowMatch++;
		SetScore(NowMatch);
		if (CharacterFlash != null)
		{
			CharacterFlash.Run();
		}

		if (NowMatch >= MatchCount)
		{
			GameEnd();
		}
	}

	/// <summary>
	/// Barriers the captain runs into are marked and disabled the same way but never counted as
	/// hits.
	/// </summary>
	public void OnBarrierEnterCaptain(ParkourToy inToy)
	{
		if (inToy == null || !IsPlaying)
		{
			return;
		}
		ParkourBarrier barrier = inToy as ParkourBarrier;
		if (barrier == null)
		{
			return;
		}
		barrier.SetIcon(1);
		barrier.EnableCollider(false);
	}

	private void ProcessBarrierSpawn()
	{
		if (!IsPlaying)
		{
			return;
		}

		if (Time.realtimeSinceStartup >= mEndingTime)
		{
			return;
		}

		// A captain run starts at every interval, but PlayCaptaionMoveLoop ignores the call while
		// a previous run is still going.
		if (Time.realtimeSinceStartup >= mCaptaionInterval)
		{
			mCaptaionInterval = Time.realtimeSinceStartup + Random.Range(CaptainShowupMin, CaptainShowupMax);
			PlayCaptaionMoveLoop();
		}

		if (Time.realtimeSinceStartup >= mSpawnAvaliable)
		{
			// The next spawn time is set from now, so a late frame delays later spawns instead of
			// spawning a burst to catch up.
			mSpawnAvaliable = Time.realtimeSinceStartup;
			// The next barrier comes after a random gap between the setting's StatusRate and
			// StatusExtra.
			mSpawnAvaliable += Random.Range(mSpawnInterval, mSpawnRandom);
			BarrierSpawn();
		}
	}

	private void BarrierSpawn()
	{
		// The barrier is taken from the object pool at the start point and parented there, keeping
		// its world position. It then travels to the start point plus Destinaion at ToySpeed.
		GameObject barrrierObj = ObjectPoolManager.CreatePooled(BarrierPrefab, BarrierStartTran.position, Quaternion.identity);
		if (barrrierObj == null)
		{
			Debug.LogWarning("Spawn barrier failed.");
			return;
		}

		barrrierObj.transform.SetParent(BarrierStartTran, true);
		barrrierObj.transform.localScale = Vector3.one;
		Vector3 destPos = BarrierStartTran.position + Destinaion;
		ParkourBarrier barrier = barrrierObj.GetComponent<ParkourBarrier>();
		if(barrier != null)
		{
			barrier.SetDestination(destPos, ToySpeed);
			barrier.SetIcon(0);
			barrier.EnableCollider(true);
		}
	}

	/// <summary>
	/// Applies the first speed setting to the background, toys, animation time scales and spawn
	/// gaps; this runs once, in GameStart.
	/// </summary>
	private void SetStatus()
	{
		ParkourSpeedSetting setting = SpeedSetting[0];
		SetBackgroundSpeed(setting.BgSpeed);
		ToySpeed = setting.ToySpeed;
		RunningTimeScale = setting.RunningTimeScale;
		JumpTimeScale = setting.JumpTimeScale;
		SetToysSpeed(ToySpeed);
		mSpawnInterval = setting.StatusRate;
		mSpawnRandom = setting.StatusExtra;
	}

	private void SetToysSpeed(float inSpeed)
	{
		// Only toys present in the scene at call time are changed; barriers spawned later get
		// their speed through SetDestination.
		ParkourToy[] toys = FindObjectsOfType<ParkourToy>();
		for(int i = 0; i < toys.Length; i++)
		{
			toys[i].MySpeed = inSpeed;
		}
	}

	private void ShowTutorial(bool bShow, float inTime)
	{
		if (TutorialCg == null)
		{
			return;
		}

		if (bShow)
		{
			TutorialCg.FadeIn(inTime);
		}
		else
		{
			TutorialCg.FadeOut(inTime);
		}
	}

	private void ShowFinger(bool bShow, float inTime)
	{
		if (FingerCg == null)
		{
			return;
		}

		if (bShow)
		{
			FingerCg.FadeIn(inTime);
		}
		else
		{
			FingerCg.FadeOut(inTime);
		}
	}

	private void SetBackgroundSpeed(float inSpeed)
	{
		if (LoopBg != null)
		{
			LoopBg.MoveSpeed = inSpeed;
		}
	}

	private void SetupCharacter()
	{
		if (SAnim == null)
		{
			return;
		}
		
		PlayAnimation(E_Anim.Run, RunningTimeScale);
	}

	/// <summary>
	/// The NPC's skeleton loads only for an enabled character with battle-mold data, and only then
	/// is it put in the weak pose facing the middle. The captain is set to idle in every case.
	/// </summary>
	private void SetNpc()
	{
		baseCharacter data = ManagerData.GameData.GetCharacter(NpcId);
		if (data.Enable && !string.IsNullOrEmpty(data.BattleMold.sData))
		{
			SkeletonDataAsset asset = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + data.BattleMold.sData);
			if (asset != null && NpcBehavior.MyAnimation != null)
			{
				NpcBehavior.MyAnimation.Init(asset, data.BattleMold.sName);
			}
			NpcBehavior.PlayAction(E_Anim.Weak);
			NpcBehavior.RotateSkeletonDirection(MiddleTran.position);
		}

		CaptainBehavior.PlayAction(E_Anim.Idle);
	}

	private void SetCaptainPosition(Transform inTran)
	{
		if(CaptainBehavior == null || inTran == null)
		{
			return;
		}
		CaptainBehavior.SetPosition(inTran.position);
	}

	private void PlayCaptaionMoveLoop()
	{
		if (bCaptainRunning)
		{
			return;
		}
		bCaptainRunning = true;
		Transform capTran = CaptainBehavior.transform;
		// Runs the captain to CaptainShot's x and back once through the yoyo; OnComplete clears
		// the running flag so the next interval can start another run.
		mCaptainTween = capTran.DOMoveX(CaptainShot.position.x, RunLoopTime)
			.SetEase(CaptainRunEase).SetLoops(2, LoopType.Yoyo).OnComplete(OnCaptaionEndLoop);

		ShowChat(CaptainChat, "LittleGameRescue_Threat");
		AudioSingleton.Instance.Play(DontGoSfx);
	}

	private void OnCaptaionEndLoop()
	{
		bCaptainRunning = false;
	}

	private void SetNpcPosition(Transform inTran)
	{
		if (NpcBehavior == null || inTran == null)
		{
			return;
		}
		NpcBehavior.SetPosition(inTran.position);
	}

	private void SetNpcPosition(Vector3 inPos)
	{
		if (NpcBehavior == null)
		{
			return;
		}
		NpcBehavior.SetPosition(inPos);
	}

	private void SetNpcLocalPosition(Vector3 inPos)
	{
		if (NpcBehavior == null)
		{
			return;
		}
		NpcBehavior.SetLocalPosition(inPos);
	}

	private void SetCharacterPosition(Transform inTran)
	{
		if (CharacterRoot == null || inTran == null)
		{
			return;
		}
		CharacterRoot.position = inTran.position;
	}

	private void MoveCharacterPosition(Vector3 inPos, float inDuration)
	{
		CharacterRoot.DOMove(inPos, inDuration).SetEase(Ease.Linear);
	}

	private void ShowChat(PetChatScript inChat, string inLocalMsg)
	{
		if (inChat == null)
		{
			return;
		}

		inChat.ShowChat(LocalizeManager.Instance.GetMessage(inLocalMsg));
	}
}
}
