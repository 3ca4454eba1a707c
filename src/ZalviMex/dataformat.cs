/*
 * Gathers extension helpers on unitCharacter for voice playback, appearance and cosplay bonus,
 * daze animation choice, and recruit and ticket values read from game parameters, plus a
 * MonoBehaviour that makes a skeleton-animated object wander. Voice helpers load a prefab from the
 * shared voice bundle asynchronously and play it when it arrives; some fall back to built-in cat
 * or dog sounds when no path is set. WanderScript alternates between an idle countdown and walking
 * toward a random point inside a configured range. While walking it flips its scale to face the
 * target and slows both movement and animation as it nears the target.
 */
using UnityEngine;
using System;
using UGui;
using Obrivel;

using LitJson;//新的json 
using DG.Tweening;

namespace ZalviMex
{
    public static class unitCharacterHelper
    {
        #region Element Check & Get
        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoice(this unitCharacter inChar) {
            // An empty or null VoiceNormal falls back to a built-in cat or dog sound, and any
            // other creature type plays nothing. The third argument to both players is a random
            // value between 0.9 and 1.1, so repeated calls vary slightly.
            string strVoicePath = inChar.Info.VoiceNormal;

            if (string.IsNullOrEmpty(strVoicePath)) {
                if (inChar.CreatureType == eCreatureType.Cat) {
                    UIAudioHelper.Play(eAudioType.Cat, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                }
                else if (inChar.CreatureType == eCreatureType.Dog) {
                    UIAudioHelper.Play(eAudioType.Dog, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                }
            }
            else {
                // The clip plays only when the asynchronous load calls back. A null result is
                // dropped here, so a bad path gives no sound and no error from this method.
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 由沒有 unitCharacter 設定聲優時，改由強制指定「捕捉訓練」的語音音效
        /// </summary>
        /// <param name="inChar">unitCharacter: 要播「捕捉訓練」的語音</param>
        public static void PlayCatchVoice(this unitCharacter inChar) {
            // Same pattern as PlayVoice but reads VoiceInteractive, and falls back to the CatchCat
            // or CatchDog sound when that path is empty.
            string strVoicePath = inChar.Info.VoiceInteractive;
            if (string.IsNullOrEmpty(strVoicePath)) {
                if (inChar.CreatureType == eCreatureType.Cat) {
                    UIAudioHelper.Play(eAudioType.CatchCat, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                }
                else if (inChar.CreatureType == eCreatureType.Dog) {
                    UIAudioHelper.Play(eAudioType.CatchDog, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                }
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放入場語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceAppear(this unitCharacter inChar) {
            string strVoicePath = inChar.Info.VoiceAppear;

            // Unlike PlayVoice, the appear voice has no built-in fallback; an empty path plays
            // nothing.
            if (string.IsNullOrEmpty(strVoicePath)) {
                return;
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            // This is the only voice here that passes a fixed 1 instead of the
                            // random 0.9–1.1 value.
                            AudioSingleton.Instance.Play(voiceObj, 0f, 1f);
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放「餓了」的語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceWeak(this unitCharacter inChar) {
            // No fallback here; PlayVoicePant is the variant that reads the same field and adds a
            // cat or dog training sound when it is empty.
            string strVoicePath = inChar.Info.VoiceWeak;
            if (string.IsNullOrEmpty(strVoicePath)) {
                return;
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放勝利時的語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceWin(this unitCharacter inChar) {
            string strVoicePath = inChar.Info.VoiceWin;
            if (string.IsNullOrEmpty(strVoicePath)) {
                return;
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放解除陷阱語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceLetsGo(this unitCharacter inChar) {
            string strVoicePath = inChar.Info.VoiceLetsGo;
            if (string.IsNullOrEmpty(strVoicePath)) {
                return;
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放 Daze 時的語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceDaze(this unitCharacter inChar) {
            string strVoicePath = inChar.Info.VoiceDaze;
            if (string.IsNullOrEmpty(strVoicePath)) {
                return;
            }
            else {
                ManagerBundle.GameBundle.LoadPrefabAsync(
                    E_BundleKind.Voice_Share,
                    strVoicePath,
                    (UnityEngine.GameObject voiceObj) => {
                        if (voiceObj != null) {
                            AudioSingleton.Instance.Play(voiceObj, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放「累了」的語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoicePant(this unitCharacter inChar) {
            // Reads VoiceWeak, the field PlayVoiceWeak uses, so a character with a weak voice
            // plays that for panting. Only without one does the cat or dog training pant sound
            // play.
            string strVoicePath = inChar.Info.VoiceWeak;
            if (!string.IsNullOrEmpty(strVoicePath)) {
                PlayVoiceWeak(inChar);
                return;
            }

            if (inChar.CreatureType == eCreatureType.Cat) {
                UIAudioHelper.Play(eAudioType.TrainPantCat, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            }
            else if (inChar.CreatureType == eCreatureType.Dog) {
                UIAudioHelper.Play(eAudioType.TrainPantDog, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }

        /// <summary>
        /// 依照 unitCharacter 的語音聲優設定，來播放「訓練完成」的語音
        /// </summary>
        /// <param name="inChar">unitCharacter</param>
        public static void PlayVoiceFinishTrain(this unitCharacter inChar) {
            // Mirrors PlayVoicePant: a set VoiceWin goes through PlayVoiceWin, otherwise the cat
            // or dog training-happy sound plays.
            string strVoicePath = inChar.Info.VoiceWin;
            if (!string.IsNullOrEmpty(strVoicePath)) {
                PlayVoiceWin(inChar);
                return;
            }

            if (inChar.CreatureType == eCreatureType.Cat) {
                UIAudioHelper.Play(eAudioType.TrainHappyCat, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            }
            else if (inChar.CreatureType == eCreatureType.Dog) {
                UIAudioHelper.Play(eAudioType.TrainHappyDog, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }

        /// <summary>
        /// Maps an animation to its voice. Daze1 and Daze2 share one voice, and Weak goes to
        /// PlayVoiceWeak, which has no fallback. Catch goes to PlayCatchVoice, which falls back to
        /// built-in cat or dog sounds.
        /// </summary>
        public static void PlayVoiceByAnimation(this unitCharacter inChar, E_Anim inAnim) {
            switch (inAnim) {
                case E_Anim.Daze1:
                case E_Anim.Daze2:
                    PlayVoiceDaze(inChar);
                    break;
                case E_Anim.Skill_02: 
                    PlayVoiceLetsGo(inChar);
                    break;
                case E_Anim.Weak:
                    PlayVoiceWeak(inChar);
                    break;
                case E_Anim.Win:
                    PlayVoiceWin(inChar);
                    break;
                case E_Anim.Catch:
                    PlayCatchVoice(inChar);
                    break;
                // Any other animation, such as Idle or Walk, plays no voice.
                default: //Null
                    break;
            }
        }

        /// <summary>
        /// 回傳該角色的外觀模型集合
        /// </summary>
        public static ArtSources CosplayArtSource(this unitCharacter inChar) {
            ArtSources src = new ArtSources();
			src.Module = new ArtSources.BattleModule();

			// 原始皮膚
			int id = inChar.CosplayId;
			// The lookup runs even for a zero or negative id; the id > 0 check below decides
			// whether its result is used.
			unitCosplay cosplay = ManagerData.GameData.GetCosplayById(id);
			if (id > 0 && cosplay != null) {
				src.Module.SData = cosplay.SkeletonData;
				src.Module.SkinName = cosplay.SkinName;
				src.Module.SpineName = cosplay.SpineName;
			} else {
				// Without a usable cosplay, the skeleton is loaded from Resources at SDataPath
				// plus the module's sData, and that same sData string is used as SpineName. A
				// missing asset leaves SData null.
				SkeletonDataAsset asset = Resources.Load<SkeletonDataAsset>( ManagerInfo.SDataPath + inChar.Module.sData );
				src.Module.SData = asset;
				src.Module.SkinName = inChar.Module.sName;
				src.Module.SpineName = inChar.Module.sData;
			}

			// 換裝部件
			src.Icon = inChar.Icon;
			src.ProfilePic = inChar.Picture;

            return src;
        }
        /// <summary>
        /// 回傳該角色的能力值加成，要注意該 Cosplay 是屬於誰的
        /// </summary>

        public static CosplayAbility CosplayBuff(this unitCharacter inChar) {
            // Starts from a fresh CosplayAbility so callers get a non-null value when there is no
            // cosplay or it has no Ability. Otherwise the cosplay's own Ability is returned in its
            // place.
            CosplayAbility buff = new CosplayAbility();
            unitCosplay cosplay = ManagerData.GameData.GetCosplayById(inChar.CosplayId);
            if (cosplay != null && cosplay.Ability != null) {
                buff = cosplay.Ability;
            }

            return buff;
        }
        #endregion
        #region Animation
        /// <summary>
        /// 檢查 Daze 動畫應該要播放哪個來顯示
        /// </summary>
        public static E_Anim GetDazeAnimation(SkeletonAnimation inSAnim) {
            // Returns the first daze animation the skeleton contains, Daze1 before Daze2. It
            // returns Idle when neither exists or the skeleton is null.
            if (inSAnim == null) {
                return E_Anim.Idle;
            }

            if (inSAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze1))) {
                return E_Anim.Daze1;
            }
            else if (inSAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze2))) {
                return E_Anim.Daze2;
            }
            else {
                return E_Anim.Idle;
            }
        }
        #endregion
        #region Recruit
        /// <summary>
        /// 查詢招募一次可以取得多少錢
        /// </summary>
        /// <returns>The count.</returns>
        public static int RecruitCount(this unitCharacter inChar) {
            int count = 77;
            if (inChar == null) {
                // 一定會加77元 ==> 測試用
                return count;
            }
            // Bronze reads Recruit_0 with 1 as the second argument, and Silver reads Recruit_1
            // with 15. Gold and any other join type read Recruit_2 with 25, the same
            // key-and-default call shape MedalTicketId uses.
            switch (inChar.Info.JoinType) {
                case eJoinType.Bronze:
                    count = ManagerData.GameData.GetParameterInt("Recruit_0", 1);
                    break;
                case eJoinType.Silver:
                    count = ManagerData.GameData.GetParameterInt("Recruit_1", 15);
                    break;
                case eJoinType.Gold:
                default:
                    count = ManagerData.GameData.GetParameterInt("Recruit_2", 25);
                    break;
            }
            return count;
        }
        #endregion
        #region Product
        /// <summary>
        /// Both are mutable statics. MedalTicketId rereads the parameter on each access, so a
        /// change to either shows on the next read.
        /// </summary>
        public static string MedalTicketKey = "MedalTicketId";
        public static int DefaultTicketId = 20000;
        public static int MedalTicketId 
        {
            get
            {
                return ManagerData.GameData.GetParameterInt(MedalTicketKey, DefaultTicketId);
            }
        }
        #endregion
    }

}

/// <summary>
/// 檔名: WanderScript.cs
/// 說明: 主要讓該物件可以自動漫步
/// </summary>
[AddComponentMenu("Obrivel/WanderScript")]
public class WanderScript : MonoBehaviour
{
    public WanderScript()
    {
    }
    #region Attribute Field

    /// <summary>
    /// Base local scale used when facing one way; its x is negated to face the other way. Set the
    /// intended scale here, because RandomNewPosition overwrites the transform's localScale on each
    /// new target.
    /// </summary>
    public Vector3 Scale = Vector3.one;
    /// <summary>
    /// Each idle wait is drawn uniformly between idletimeMin and idletimeMax seconds, and
    /// idleTimeStamp counts down from that draw.
    /// </summary>
    public float idletimeMax = 5f;
    public float idletimeMin = 2f;
    private float idleTimeStamp = 0.1f;
    //random position
    public bool IsNeedRandomX = true;
    /// <summary>
    /// World-space bounds for the random target. X is used only when IsNeedRandomX and Y only when
    /// IsNeedRandomY; otherwise the current coordinate is kept.
    /// </summary>
    public float WanderRangeX_Max = 4.5f;
    public float WanderRangeX_Min = -3f;
    public bool IsNeedRandomY = false;
    public float WanderRangeY_Max = -1.5f;
    public float WanderRangeY_Min = -3f;

    /// <summary>
    /// Arrival threshold: once the 2D distance to the target drops below this, the walk ends.
    /// </summary>
    public float StopGap = 0.2f;

    /// <summary>
    /// -1 until the first idle countdown ends. After that, 0 means idle, 1 means idle with a chance
    /// of a random animation, and 2 means walk.
    /// </summary>
    private int BehaviourState = -1;
    /// <summary>
    /// When true, moving right uses Scale unchanged and moving left uses the flipped scale; false
    /// swaps them.
    /// </summary>
    public bool InverstRot = true;

    public string WalkAnimName = "Walk";
    public string IdleAnimName = "Idle";
    public string RandomPlayAnim1Name = "Sit";

    public string RandomPlayAnim2Name = "Charge";
    public bool RandomPlayAnim2IsLoop = true;

    [HeaderAttribute("Moving anim parameter")]
    public float speed = 1.5f;
    public float MinSpeed = 0.5f;    
    /// <summary>
    /// Slowdown window: beyond ReadyToSlowDist the object moves at speed, under ToSlowDownDist at
    /// MinSpeed, and in between the speed is interpolated. Setting any of the three to zero or
    /// below turns easing off.
    /// </summary>
    public float ReadyToSlowDist = 1.0f;
    public float ToSlowDownDist = 0.5f;

    /// <summary>
    /// Animation time scales for idle, walking, and the two slowdown stages near the target.
    /// </summary>
    public float IdleTimeScale = 1.0f;
    public float WalkTimeScale = 1.0f;
    public float ReadySlowTimeScale = 0.85f;
    public float SlowDownTimeScale = 0.7f;

    private SkeletonAnimation SKAnim = null;
    private Vector3 newPosition;
    private bool isMoving = false;
    public bool RandomPlayAnim1IsLoop;
    /// <summary>
    /// State 1 can be drawn only when this is true, so the two random animations play only with it
    /// enabled.
    /// </summary>
    public bool RanmdomPlayAnim = false;
    bool StopWander = false;
    
    Transform MyTransform;
    
    /// <summary>
    /// Set once a random animation starts, so that branch fires at most once per idle period. It is
    /// cleared whenever a new behaviour is drawn.
    /// </summary>
    bool playrandomaniming = false;

    #endregion

    #region Override

    /// <summary>
    /// The first idle wait is drawn here, but Start begins walking at once, so this draw only
    /// starts counting after that first walk arrives.
    /// </summary>
    void Awake() {
        MyTransform = this.transform;
        idleTimeStamp = UnityEngine.Random.Range(idletimeMin, idletimeMax);
    }

    void Start()
    {
        // Walking starts before any idle. If no SkeletonAnimation is found, PlayAnimation does
        // nothing, yet movement still runs.
        SKAnim = GetComponent<SkeletonAnimation>();
        TakeAWalk();
    }

    void RandomNewPosition()
    {
        //if no random x then use current pos
        float newx = MyTransform.position.x;
        if (IsNeedRandomX)
        {
            newx = UnityEngine.Random.Range(WanderRangeX_Min, WanderRangeX_Max);
        }


        //if no random y then use current pos
        float newy = MyTransform.position.y;
        if (IsNeedRandomY)
        {
            newy = UnityEngine.Random.Range(WanderRangeY_Min, WanderRangeY_Max);
        }
        //Is  x is bigger than current pos x then look right.
        //the prefab default is look left. so invstre the Scale.x
        newPosition = new Vector3(newx, newy, MyTransform.position.z);

        // Example with Scale (1,1,1) and InverstRot true: a target to the right keeps (1,1,1), and
        // a target to the left gives (-1,1,1). A target at the same x counts as left.
        Vector3 FlipScale = Scale;
        FlipScale.x *= -1;
        MyTransform.localScale = newPosition.x > MyTransform.position.x ? (InverstRot ? Scale : FlipScale) :
                                                                          (InverstRot ? FlipScale : Scale);
    }

    void Update()
    {
        if (StopWander) {
            return;
        }
        if (isMoving)//now walking mode
        {
            // Vector2.Distance drops z, which matches movement that never changes z.
            float dist = Vector2.Distance(MyTransform.position, newPosition);
            if ( dist < StopGap)//approximately the distance
            {
                // On arrival the idle animation plays, and the idle countdown resumes from
                // whatever idleTimeStamp holds.
                isMoving = false;
                PlayAnimation(E_Anim.Idle, IdleTimeScale);
            }
            else//move step by step
            {
                float currentSpeed = speed;
                if (ToSlowDownDist > 0 && ReadyToSlowDist > 0 && MinSpeed > 0) {
                    // InverseLerp clamps to 0..1. With defaults ToSlowDownDist 0.5,
                    // ReadyToSlowDist 1.0, MinSpeed 0.5 and speed 1.5: at dist 0.75 the ratio is
                    // 0.5 and the speed 1.0. At dist 1.0 or more the speed is 1.5, and at 0.5 or
                    // less it is 0.5.
                    float inverseRatio = Mathf.InverseLerp(ToSlowDownDist, ReadyToSlowDist, dist);
                    currentSpeed = Mathf.Lerp(MinSpeed, speed, inverseRatio);
                }


                // The step is scaled by frame time along the normalized direction, and z is kept
                // unchanged.
                float realMoveDist = Time.deltaTime * currentSpeed;
                Vector3 currentPos = MyTransform.position;
                Vector3 DirectionVec = (newPosition - MyTransform.position).normalized;
                Vector3 leapPos = new Vector3(currentPos.x + (DirectionVec.x * realMoveDist), currentPos.y + (DirectionVec.y * realMoveDist), currentPos.z);
                MyTransform.position = leapPos;
                
                dist = Vector2.Distance(MyTransform.position, newPosition);
                // Animation speed drops in two stages based on the position just reached. Above
                // ReadyToSlowDist the current time scale is left as it is.
                if ( Vector2.Distance(MyTransform.position, newPosition) < ToSlowDownDist) {
                    SetAnimTimeScale(SlowDownTimeScale);
                }
                else if ( Vector2.Distance(MyTransform.position, newPosition) < ReadyToSlowDist) {
                    SetAnimTimeScale(ReadySlowTimeScale);
                }

            }
        }
        else//now idle mode
        {

            // Retries the component lookup on each idle frame while none has been found.
            if(SKAnim == null) {
                SKAnim = GetComponent<SkeletonAnimation>();
            }


            idleTimeStamp -= Time.deltaTime;

            // When the wait expires, a new wait is drawn first, then a behaviour. With
            // RanmdomPlayAnim, the integer Random.Range(0, 3) gives 0, 1 or 2 equally; otherwise a
            // coin flip picks 0 or 2.
            if (idleTimeStamp <= 0)
            {
                idleTimeStamp = UnityEngine.Random.Range(idletimeMin, idletimeMax);
                //random a state for behave
                if(RanmdomPlayAnim)
                {
                    BehaviourState = UnityEngine.Random.Range(0, 3);
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        BehaviourState = 0;
                    else
                        BehaviourState = 2;

                }
                playrandomaniming = false;
                switch (BehaviourState)
                {
                    case 0:   //IDLE mode

                        PlayAnimation(E_Anim.Idle, IdleTimeScale);
                        break;

                    case 1://just sit dont walk
                        PlayAnimation(E_Anim.Idle, IdleTimeScale);
                        break;


                    // Walking sets isMoving, so the following frames run the movement branch until
                    // arrival.
                    case 2: //walk anywhere
                        TakeAWalk();
                        break;
                }
            }
            else if(BehaviourState==1 && !playrandomaniming && idleTimeStamp<3.5 && SKAnim!=null)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                        
                    if (SKAnim.AnimationName != null && !SKAnim.AnimationName.Equals(RandomPlayAnim1Name))
                    {
                        SKAnim.PlayAnim(RandomPlayAnim1Name, 1f, RandomPlayAnim1IsLoop);
                        playrandomaniming = true;
                    }
                }
                else
                {
                        
                    if (SKAnim.AnimationName != null && !SKAnim.AnimationName.Equals(RandomPlayAnim2Name))
                    {
                        SKAnim.PlayAnim(RandomPlayAnim2Name, 1f, RandomPlayAnim2IsLoop);
                        playrandomaniming = true;
                    }
                }

            }


        }

    }


    /// <summary>
    /// Only a change of value does anything. Stopping ends any walk and shows idle. Resuming just
    /// lets Update run again from the idle countdown, because isMoving was cleared.
    /// </summary>
    public void SetStopWander(bool _stopwander)
	{
        if ( StopWander != _stopwander ) {
            if (_stopwander) {
                isMoving = false;
                PlayAnimation(E_Anim.Idle, IdleTimeScale);
            }
            StopWander = _stopwander;
        }
	}

	
#endregion

    /// <summary>
    /// isMoving and the new target are set before the walk animation starts, and RandomNewPosition
    /// also turns the object to face the target.
    /// </summary>
    void TakeAWalk()
    {
        isMoving = true;
        RandomNewPosition();
        PlayAnimation(E_Anim.Walk, WalkTimeScale);
    }

#region GF

    /// <summary>
    /// The enum is turned into a name through ManagerInfo. The call is skipped when there is no
    /// skeleton, the same animation is running, or the skeleton lacks that animation, and in those
    /// cases inTimeScale is not applied either.
    /// </summary>
    void PlayAnimation(E_Anim inAnim, float inTimeScale = 1f,  Action inComplete = null, bool bLoop = true)
	{

		if (SKAnim == null) return;

		string strAnim = ManagerInfo.Animation(inAnim);

		// Nothing plays when the same animation is already running.
		if (SKAnim.AnimationName == strAnim) {
			return;	
		}

		if ( SKAnim.IsAnimationExist(strAnim) ) 
        {
			SKAnim.PlayAnim(strAnim, inTimeScale, inComplete, bLoop);
		}
	}

	/// <summary>
	/// Changes the speed of the animation already playing without switching it.
	/// </summary>
	void SetAnimTimeScale(float inValue){
		if (SKAnim == null) return;
		SKAnim.timeScale = inValue;
	}

    #endregion
	/// <summary>
	/// Draws the wander range in the editor. With IsNeedRandomY off, both Y edges sit at the
	/// current y, so the box collapses to a horizontal line across the X range.
	/// </summary>
	void OnDrawGizmosSelected() {
		Transform nowTF = this.transform;
		Vector3 NW = new Vector3(WanderRangeX_Min, IsNeedRandomY ? WanderRangeY_Min : nowTF.position.y, nowTF.position.z);
		Vector3 NE = new Vector3(WanderRangeX_Min, IsNeedRandomY ? WanderRangeY_Max : nowTF.position.y, nowTF.position.z);
		Vector3 SE = new Vector3(WanderRangeX_Max, IsNeedRandomY ? WanderRangeY_Max : nowTF.position.y, nowTF.position.z);
		Vector3 SW = new Vector3(WanderRangeX_Max, IsNeedRandomY ? WanderRangeY_Min : nowTF.position.y, nowTF.position.z);

		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(NW, NE);
		Gizmos.DrawLine(NE, SE);
		Gizmos.DrawLine(SE, SW);
		Gizmos.DrawLine(SW, NW);
	}
}
