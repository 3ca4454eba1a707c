/*
 * Runs one battle scene as a Unity component, from loading to the final result. Start waits for
 * the data and main managers, picks a PVE or PVP battle-state component, loads the map and
 * scenery, builds the player and enemy fighters, wires their events into the view system and
 * CTBSystem, restores any saved progress, and then starts the first wave. Each wave runs as a
 * chain of calls and callbacks: StartWave moves fighters and the camera, WaitFighterMoving waits
 * for them, optional talk and boss panels play, and StartFighting hands control to CTBSystem.
 * EndFighting then retreats the enemies, and EndWave either sets up the next wave or calls
 * GameEnd. The shared state is the wave index in BattleInfo, the two fighter lists, the start and
 * game-over flags, and the gift drop counters, while OnDestroy removes the event links that
 * InitWarData registers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Obrivel;
using System.Linq;
using ZalviMex;

namespace ZalviMex
{
    /// <summary>
    /// Unity adds a CTBSystem and a BattleViewSystem to the GameObject whenever this component is
    /// added, and Awake depends on that when it fetches them with GetComponent. ScoreKeeper is
    /// fetched the same way but is not required, so MyScore can be null.
    /// </summary>
    [RequireComponent(typeof(CTBSystem))]
    [RequireComponent(typeof(BattleViewSystem))]
    public class GameBattleMode : MonoBehaviour
    {
        /// <summary>
        /// Records the last speed passed to SetTimeScale when its third argument is true. The
        /// Inspector slider limits manual edits to 0..2, but SetTimeScale writes whatever value it
        /// receives.
        /// </summary>
        [Range(0f, 2f)]
        [SerializeField]
        public float TimeScale = 1.0f;

        public bool InverseMode = false;

        /// <summary>
        /// Holds the spawn, battle and middle Transforms for both sides. InitWarData sizes the
        /// player group from it and passes it to FighterCommander.SetBattlePositionData,
        /// InitEnemyData resizes the enemy group for each wave, and the spawn root is moved forward
        /// for waves that run.
        /// </summary>
        [SerializeField]
        public FighterPositionData SpawnPositionInfo;

        // Battle Info
        [SerializeField]
        public BattleInfo BattleInfo;

        /// <summary>
        /// Recreated in InitWarData, in this order: team members in slot order, then the friend,
        /// then the level helpers. This same list object is given to each player fighter as
        /// TeamList and to each enemy as EnemyList, so assigning a new list later would leave the
        /// fighters holding the old one.
        /// </summary>
        public List<FighterCommander> PlayerFighters;
        /// <summary>
        /// Filled in InitWarData with up to six enemy fighters that are reused for every wave. A
        /// wave with fewer enemies marks the spare slots invalid instead of removing them, which is
        /// why loops over this list test IsDead or IsEmpty.
        /// </summary>
        public List<FighterCommander> EnemyFighters;

        /// <summary>
        /// Cloned once per player fighter by AddPlayerFighter. The FighterCommander on the clone is
        /// the object that goes into PlayerFighters.
        /// </summary>
        public FighterCommander PlayerPrefab;
        public FighterCommander EnemyPrefab;

        /// <summary>
        /// Awake overwrites this with the first BattleCamera found in the scene, so a value set in
        /// the Inspector does not survive.
        /// </summary>
        public BattleCamera MyBattleCam;

        // Battle Life cycle
        private bool bStartFight = false;
        /// <summary>
        /// Set once by GameEnd and cleared only by Awake and ProcessRivive. While it is true,
        /// StartFighting and GameEnd return at once.
        /// </summary>
        private bool bGameOver = false;
        /// <summary>
        /// Holds the result that GameEnd passes to the battle state.
        /// </summary>
        private bool bVictory = false;
        private bool bPause = false;

        // System Multiton
        private bool Initialized = false;
        /// <summary>
        /// Null in a normal battle scene. When it is present and reports standalone mode, saving,
        /// uploading and loading the battle cache are skipped, and BattleEndChangeScene reloads the
        /// current scene instead of returning to the previous one.
        /// </summary>
        private BattleStandaloneSetting MyStandalone;
        private BattleViewSystem MyViewSystem;
        /// <summary>
        /// A sibling component that must have each fighter registered through AddPlayer or
        /// AddEnemy. Players join it once in InitWarData, and enemies join it again for each wave.
        /// </summary>
        private CTBSystem MyCTB;
        private ScoreKeeper MyScore;
        // Flow controll
        private BaseBattleState MyBattleState;
        // Combat unit
        public Transform PlayerGroupTrans;
        public Transform EnemyGroupTrans;
        public Transform BossUITrans;
        // Battle Level data
        private unitBattleInfo MyLevelInfo = new unitBattleInfo();
        /// <summary>
        /// The child named foreground of the instantiated scenery. SetSceneObjectActive does
        /// nothing while this is null, which is the case before the scenery callback runs or when
        /// the prefab has no such child.
        /// </summary>
        private Transform ForegroundTrans;
        // 攻略指標
        [HideInInspector]
        public bool IsSkillKOLast = false;
        public bool IsEverHeal = false;
        /// <summary>
        /// UseItemCount and UseSkillCount count every use, repeats included, while the four lists
        /// below hold each ID only once. LoadBattleCache restores all six from the cached condition
        /// data.
        /// </summary>
        public int UseItemCount = 0;
        public int UseSkillCount = 0;
        public List<int> UseSkillList = new List<int>();
        public List<int> UseSkillToBossList = new List<int>();
        public List<int> UseItemList = new List<int>();
        public List<int> UseItemToBossList = new List<int>();
        /// <summary>
        /// TotalGiftCount is how many gifts the battle may show, taken from the cache's
        /// RewardCount. CurDropGift is how many have been shown so far and is also the index of the
        /// next entry in the cache's DropGift list. PerformDropItem never raises CurDropGift past
        /// TotalGiftCount.
        /// </summary>
        public int TotalGiftCount = 0;
        public int CurDropGift = 0;
        /// <summary>
        /// The chance given to BattleHelper.RandomRange100 each time a kill may drop a single gift.
        /// The Inspector limits it to 1..100.
        /// </summary>
        [Range(1, 100)]
        public int FakeDropRate = 50;
        public float WaitDropTime = 0.5f;
        /// <summary>
        /// ProcessDropItem starts each batch with a 0.7-second wait and adds WaitDropInterlude for
        /// each later gift. With 0.25, three gifts wait 0.7, 0.95 and 1.2 seconds. WaitDropTime is
        /// passed unchanged to each VFXDropGift.Play call.
        /// </summary>
        public float WaitDropInterlude = 0.25f;
        public GameObject GiftItemObject;
        public GameObject GiftMaterialObject;
        public GameObject GiftCoinObject;
        /// <summary>
        /// Parent of every spawned gift object, and the target passed to its VFXDropGift.
        /// </summary>
        public Transform GiftMoveToTran;

        // Member properties
        public eBattleType BattleType { get; protected set; }
        public bool IsStartFight { get { return bStartFight; } }
        public bool IsGameOver { get { return bGameOver; } }
        public bool IsVictory { get { return bVictory; } }
        public bool IsPause { get { return bPause; } set { bPause = value; } }
        [HideInInspector]
        public bool IsInitialized { get { return Initialized; } }
        public ScoreKeeper GetScoreKeeper { get { return MyScore; } }
        public BattleViewSystem GetViewSysmte { get { return MyViewSystem; } }
        public unitBattleInfo LevelInfo { get { return MyLevelInfo; } }
        public List<StarCondition> StarList { get { return MyLevelInfo.Stars; } }
        /// <summary>
        /// Replaces the level data reference. Start calls this with the battle state's level info
        /// before InitScenery or InitWarData read MyLevelInfo, so the instance created by the field
        /// initializer is replaced before any real use.
        /// </summary>
        public void SetLevelData(unitBattleInfo inInfo) { MyLevelInfo = inInfo; }
        [HideInInspector]
        public GameObject SceneObject { get; protected set; }
        /// <summary>
        /// InitWarData replaces this with the leader character's LeaderData and then assigns it to
        /// each player fighter's LeaderData.
        /// </summary>
        public LeaderSkillData PlayerLeaderData = new LeaderSkillData();
        public eLeaderSkill PlayerLeaderType { get { return PlayerLeaderData.eType; } }
        /// <summary>
        /// Rebuilt for every wave in InitEnemyData, from the PVP cache, from the boss character, or
        /// with a default Init.
        /// </summary>
        public LeaderSkillData EnemyLeaderData = new LeaderSkillData();
        public eLeaderSkill EnemyLeaderType { get { return EnemyLeaderData.eType; } }
        // UI Animation
        public float PlayerScale = 1.5f;
        public float EnemyRunAttackTime = 2.9f;
        public float EnemyRetreatTime = 1.5f;
        public float PlayerRunAttackTime = 3.0f;
        public float CameraStartMoveTime = 3.0f;

        /// <summary>
        /// Removes the event links that InitWarData registered, with one view-system and CTB
        /// unregister call for each register call, over both lists as they stand. Nothing is
        /// unregistered when MyViewSystem is null. An event added to the register loops in
        /// InitWarData needs its matching unregister here.
        /// </summary>
        void OnDestroy()
        {
            // 戰鬥畫面相關事件登出
            if (MyViewSystem != null)
            {
                // 玩家
                for (int i = 0; i < PlayerFighters.Count; i++)
                {
                    //隊友登錄事件
                    PlayerFighters[i].UnRegisterTeammateEvent();
                    //血量事件
                    MyViewSystem.UnRegisterHitPointHudEvent(PlayerFighters[i]);
                    //血量事件
                    MyViewSystem.UnRegisterAngryPointEvent(PlayerFighters[i]);
                    //技能事件
                    MyViewSystem.UnRegisterOnSkillEvent(PlayerFighters[i]);
                    MyViewSystem.UnRegisterSkillEndEvent(PlayerFighters[i]);
                    //狀態增加
                    MyViewSystem.UnRegisterAddBuffEvent(PlayerFighters[i]);
                    //狀態去處
                    MyViewSystem.UnRegisterRemoveBuffEvent(PlayerFighters[i]);
                    //屬性變換登錄
                    MyViewSystem.UnRegisterPropertyEvent(PlayerFighters[i]);
                    //天賦技能
                    MyViewSystem.UnRegisterTalentSkillEvent(PlayerFighters[i]);
                    //狀態訊息
                    MyViewSystem.UnRegisterBuffNotifyEvent(PlayerFighters[i]);
                    // 昏睡視覺效果
                    MyViewSystem.UnRegisterIdiotEvent(PlayerFighters[i]);

                    // 戰場事件取消登錄
                    MyCTB.UnRegisterOnAttackEvent(PlayerFighters[i]);
                    MyCTB.UnRegisterOnDeadEvent(PlayerFighters[i]);
                    MyCTB.UnRegisterOnLaunchSkillEvent(PlayerFighters[i]);
                }
                // 敵人
                for (int i = 0; i < EnemyFighters.Count; i++)
                {
                    //隊友登錄事件
                    EnemyFighters[i].UnRegisterTeammateEvent();
                    //血量事件
                    MyViewSystem.UnRegisterHitPointHudEvent(EnemyFighters[i]);
                    //血量事件
                    MyViewSystem.UnRegisterAngryPointEvent(EnemyFighters[i]);
                    //技能事件
                    MyViewSystem.UnRegisterOnSkillEvent(EnemyFighters[i]);
                    MyViewSystem.UnRegisterSkillEndEvent(EnemyFighters[i]);
                    //狀態增加
                    MyViewSystem.UnRegisterAddBuffEvent(EnemyFighters[i]);
                    //狀態去處
                    MyViewSystem.UnRegisterRemoveBuffEvent(EnemyFighters[i]);
                    //屬性變換登錄
                    MyViewSystem.UnRegisterPropertyEvent(EnemyFighters[i]);
                    //天賦技能
                    MyViewSystem.UnRegisterTalentSkillEvent(EnemyFighters[i]);
                    //狀態訊息
                    MyViewSystem.UnRegisterBuffNotifyEvent(EnemyFighters[i]);
                    // 昏睡視覺效果
                    MyViewSystem.UnRegisterIdiotEvent(EnemyFighters[i]);

                    // 戰場事件取消登錄
                    MyCTB.UnRegisterOnAttackEvent(EnemyFighters[i]);
                    MyCTB.UnRegisterOnDeadEvent(EnemyFighters[i]);
                    MyCTB.UnRegisterOnLaunchSkillEvent(EnemyFighters[i]);
                }
            }

            // Only the references are dropped here; the referenced objects are not destroyed.
            MyStandalone = null;
            MyViewSystem = null;
            MyCTB = null;
            MyBattleState = null;
            MyScore = null;
            ForegroundTrans = null;
            SceneObject = null;
        }

        /// <summary>
        /// Resets every lifecycle flag and collects the scene and sibling components before Start
        /// runs. Start's coroutine and every later method rely on MyCTB and MyViewSystem being set
        /// here.
        /// </summary>
        void Awake()
        {
            // Reset State Flag
            Initialized = false;
            bStartFight = false;
            bGameOver = false;
            bVictory = false;
            bPause = false;

            // FindObjectOfType returns the first active BattleCamera in the scene, or null if
            // there is none.
            MyBattleCam = FindObjectOfType<BattleCamera>();

            MyStandalone = FindObjectOfType<BattleStandaloneSetting>();
            // Grab the combat Multiton
            MyViewSystem = GetComponent<BattleViewSystem>();
            MyCTB = GetComponent<CTBSystem>();
            MyScore = GetComponent<ScoreKeeper>();

        }
        // Use this for initialization
        IEnumerator Start()
        {
            // Start runs as a coroutine, so the setup below spans several frames. The order
            // matters: SetGameMode must create MyBattleState before its level info and team are
            // read, InitWarData must build the fighters before LoadBattleCache writes HP and buffs
            // onto them, and Initialized becomes true only after the cached state has been
            // applied.
            GoogleAnalyticsSingleton.Instance.LogScreen();
            AudioSingleton.Instance.SetInitState(true);

            // Checks both managers every 0.2 seconds and continues only when both report ready.
            while (!ManagerData.IsReady || !ManagerMain.IsReady)
            {
                yield return new WaitForSeconds(0.2f);
            }

            // 設定戰鬥模式
            SetGameMode(ManagerTempInfo.Temp.NewBattleCache.BattleType);
            // 戰役資料同步
            SetLevelData(MyBattleState.GetLevelInfo());

            // Loads the map bundle named by the level's scenery ID. BattleEndChangeScene later
            // unloads the same ID when it leaves for the previous scene.
            ManagerBundle.GameBundle.LoadMap(MyLevelInfo.SceneryID);

            // ManagerMain.IsReady was already true to leave the first loop, so this loop only
            // waits if the flag turns false in between. It checks once per frame.
            while (!ManagerMain.IsReady)
            {
                yield return new WaitForEndOfFrame();
            }

            // 設定戰場
            yield return StartCoroutine(InitScenery());
            // 初始化戰鬥資料
            InitWarData();
            // 載入道具
            InitItem();
            // 掉落資料初始化
            InitDropItem();

            // 載入戰鬥暫存資料
            LoadBattleCache();

            // 載入戰役所用的戰場狀態
            MyBattleState.InitSystemBuff();

            // Set only after the cache and system buffs are applied. From this point IsInitialized
            // reports true to other code.
            Initialized = true;

            PlayBGM();

            MyViewSystem.PlayTransition(false);
            MyViewSystem.ShowBattleUI(true);
            MyViewSystem.ShowCharacterInfo(false);

            // 等待戰鬥機啟動
            yield return new WaitForEndOfFrame();
            // StartWave runs one frame after the UI is switched on, and the audio init state is
            // cleared one frame after that, so the init state covers the whole setup.
            StartWave();
            
            yield return new WaitForEndOfFrame();
            AudioSingleton.Instance.SetInitState(false);

        }

        #region - Functions -

        /// <summary>
        /// Builds both sides and collects the effect IDs to preload. Player fighters come from the
        /// filled team slots, then the friend, then the level helpers, while enemies are six fixed
        /// slots reused for every wave. View and CTB event registration happens once here for the
        /// whole battle. Only players are added to CTB here; enemies are added per wave in
        /// InitEnemyData. The method ends by placing a resumed battle at its cached wave and
        /// filling the first enemy wave.
        /// </summary>
        void InitWarData()
        {
            // 設定戰場隊友資料
            PlayerFighters = new List<FighterCommander>();
            EnemyFighters = new List<FighterCommander>();
            // 戰鬥用法術暫存
            List<string> _listEffect = new List<string>();

            // 載入戰隊資料，建立我方戰鬥人員
            ZalviMex.NetworkData.BattleTeamData _userTeam = MyBattleState.GetBattleTeam();
            List<int> _teamMember = _userTeam.members;
            int _LeaderIdx = _userTeam.leader;
            // A slot value of 0 marks an empty team slot, and an ID not found in the save is
            // skipped as well. Leadership compares the slot index with the team's leader index:
            // with members {12, 0, 7} and leader 2, the fighter built from ID 7 is the leader.
            for (int x = 0; x < _teamMember.Count; x++)
            {
                if (_teamMember[x] == 0)
                    continue;

                unitCharacter _char = ManagerSave.Player.FindCharacter(_teamMember[x]);
                if (_char == null)
                    continue;

                bool _isLeader = x == _LeaderIdx;

                unitEquip _Equip = _char.Equip;

                FighterCommander _fighter = AddPlayerFighter(_char, _Equip, _isLeader, false);

                // Names use the slot index, so skipped slots leave gaps, such as P_Fighter (0)
                // followed by P_Fighter (2).
                if (_fighter != null)
                    _fighter.name = string.Format("P_Fighter ({0})", x);

                if (_isLeader)
                {
                    // The leader's data also goes to LeaderSkillSingleton. If no slot matches the
                    // leader index, PlayerLeaderData keeps its earlier value.
                    PlayerLeaderData = _char.LeaderData;
                    Singleton<LeaderSkillSingleton>.Instance.Init(PlayerLeaderData);
                }
            }
            // 朋友
            if (ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID != 0)
            {
                unitCharacter friendChar = ManagerTempInfo.Temp.NewBattleCache.FriendCache.HelperCharacter;
                unitEquip friendEquip = ManagerTempInfo.Temp.NewBattleCache.FriendCache.HelperEquip;
                // A missing friend character skips only the friend. Helpers, enemies and all
                // event registration are still set up.
                if (friendChar != null)
                {
                    // 設定好感度
                    friendChar.MoodValue = ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendShip;
                    FighterCommander _fighter = AddPlayerFighter(friendChar, friendEquip, false, true);
                    if (_fighter != null)
                        _fighter.name = string.Format("P_Fighter_friend");
                }
            }
            // 載入援助戰鬥員
            if (MyLevelInfo.Helpers.Count > 0)
            {
                for (int i = 0; i < MyLevelInfo.Helpers.Count; i++)
                {
                    unitCharacter _char = MyLevelInfo.Helpers[i].Character;
                    // A null helper character skips only that helper, so the rest is still set
                    // up.
                    if (_char == null)
                        continue;

                    unitEquip _Equip = MyLevelInfo.Helpers[i].NewEquip;

                    FighterCommander _fighter = AddPlayerFighter(_char, _Equip, false, true);

                    if (_fighter != null)
                        _fighter.name = string.Format("P_Fighter_helper {0}", i);
                }
            }
            // 先建立最大數量的戰鬥員
            for (int i = 0; i < 6; i++)
            {
                FighterCommander _fighter = AddEnemyFighter();

                if (_fighter != null)
                    _fighter.name = string.Format("E_Fighter ({0})", i);
            }

            // Every enemy gets its own list as its team and the player list as its enemies, so
            // both sides see the same list objects the game mode keeps.
            for (int i = 0; i < EnemyFighters.Count; i++)
            {
                EnemyFighters[i].TeamList = EnemyFighters;
                EnemyFighters[i].EnemyList = PlayerFighters;
                // Kill the visual effect directly
                EnemyFighters[i].MayIdiot = false;
            }

            // 設定我方初始位置
            var playercount = BattleHelper.CheckFighterPlayCount(PlayerFighters);
            // The count from CheckFighterPlayCount sizes the player group, and a count of 0 falls
            // back to 6. The spawn list is then shared with every FighterCommander.
            SpawnPositionInfo.InitPlayerGroupPosition(playercount > 0 ? playercount : 6);
            FighterCommander.SetBattlePositionData(SpawnPositionInfo);

            // Each player fighter is placed at the spawn position with the same index as its list
            // slot, so PlayerSpawnPosition needs at least as many entries as PlayerFighters.
            for (int i = 0; i < PlayerFighters.Count; ++i)
            {
                //Set Spawn PositionInfo
                PlayerFighters[i].transform.position = SpawnPositionInfo.PlayerSpawnPosition[i].position;
                PlayerFighters[i].LeaderData = PlayerLeaderData;

                //隊友登錄事件
                PlayerFighters[i].RegisterTeammateEvent();
                //加入 HUD
                MyViewSystem.AddFighterInfoHUD(PlayerFighters[i]);
                //血量事件
                MyViewSystem.RegisterHitPointHudEvent(PlayerFighters[i]);
                //血量事件
                MyViewSystem.RegisterAngryPointEvent(PlayerFighters[i]);
                //技能事件
                MyViewSystem.RegisterOnSkillEvent(PlayerFighters[i]);
                MyViewSystem.RegisterSkillEndEvent(PlayerFighters[i]);
                //狀態增加
                MyViewSystem.RegisterAddBuffEvent(PlayerFighters[i]);
                //狀態去處
                MyViewSystem.RegisterRemoveBuffEvent(PlayerFighters[i]);
                //屬性變換登錄
                MyViewSystem.RegisterPropertyEvent(PlayerFighters[i]);
                //天賦技能
                MyViewSystem.RegisterTalentSkillEvent(PlayerFighters[i]);
                //狀態訊息
                MyViewSystem.RegisterBuffNotifyEvent(PlayerFighters[i]);
                // 昏睡視覺效果
                MyViewSystem.RegisterIdiotEvent(PlayerFighters[i]);

                // 戰場事件登錄
                MyCTB.RegisterOnAttackEvent(PlayerFighters[i]);
                MyCTB.RegisterOnDeadEvent(PlayerFighters[i]);
                MyCTB.RegisterOnLaunchSkillEvent(PlayerFighters[i]);
                //add fighter to ctb
                MyCTB.AddPlayer(PlayerFighters[i]);

                // 建立戰鬥用法術
                baseSkill _attack = PlayerFighters[i].NormalAttack;
                // Effect IDs are added only if not already present, using a linear Exists scan, so
                // the list holds each ID once. Null or empty IDs can still enter the list, and the
                // preload loop skips them.
                if (!_listEffect.Exists(x => x == _attack.EffectID))
                {
                    _listEffect.Add(_attack.EffectID);
                }
                if (!_listEffect.Exists(x => x == _attack.SubEffectID))
                {
                    _listEffect.Add(_attack.SubEffectID);
                }
                foreach (var _talent in PlayerFighters[i].Talents)
                {
                    if (!_listEffect.Exists(x => x == _talent.EffectID))
                    {
                        _listEffect.Add(_talent.EffectID);
                    }
                    if (!_listEffect.Exists(x => x == _talent.SubEffectID))
                    {
                        _listEffect.Add(_talent.SubEffectID);
                    }
                }
            }

            // Enemies get the same view and CTB event registrations as players but are not added
            // to CTB here. That waits for InitEnemyData, so only the slots filled in the current
            // wave join.
            for (int i = 0; i < EnemyFighters.Count; ++i)
            {
                //隊友登錄事件
                EnemyFighters[i].RegisterTeammateEvent();
                //加入 HUD
                MyViewSystem.AddFighterInfoHUD(EnemyFighters[i]);
                //血量事件
                MyViewSystem.RegisterHitPointHudEvent(EnemyFighters[i]);
                //血量事件
                MyViewSystem.RegisterAngryPointEvent(EnemyFighters[i]);
                //技能事件
                MyViewSystem.RegisterOnSkillEvent(EnemyFighters[i]);
                MyViewSystem.RegisterSkillEndEvent(EnemyFighters[i]);
                //狀態增加
                MyViewSystem.RegisterAddBuffEvent(EnemyFighters[i]);
                //狀態去處
                MyViewSystem.RegisterRemoveBuffEvent(EnemyFighters[i]);
                //屬性變換登錄
                MyViewSystem.RegisterPropertyEvent(EnemyFighters[i]);
                //天賦技能
                MyViewSystem.RegisterTalentSkillEvent(EnemyFighters[i]);
                //狀態訊息
                MyViewSystem.RegisterBuffNotifyEvent(EnemyFighters[i]);
                // 昏睡視覺效果
                MyViewSystem.RegisterIdiotEvent(EnemyFighters[i]);

                // 戰場事件登錄
                MyCTB.RegisterOnAttackEvent(EnemyFighters[i]);
                MyCTB.RegisterOnDeadEvent(EnemyFighters[i]);
                MyCTB.RegisterOnLaunchSkillEvent(EnemyFighters[i]);
            }

            // 統計總共回合數
            BattleInfo.CurWave = 0;
            // TotalWave and WaveList both come from the level's waves, and ConvertAll builds a
            // separate unitWave from each. Boss, talk and chat data are read from WaveList
            // afterwards, while NextWaveSetup reads IsRun from MyLevelInfo.Waves.
            BattleInfo.TotalWave = MyLevelInfo.Waves.Count;
            BattleInfo.WaveList = MyLevelInfo.Waves.ConvertAll(x => new unitWave(x));
            // 建立敵方戰鬥用法術
            for (int i = 0; i < BattleInfo.WaveList.Count; i++)
            {
                List<baseEnemy> _enemys = BattleInfo.WaveList[i].Enemys;
                for (int j = 0; j < _enemys.Count; j++)
                {
                    baseEnemy _enemy = _enemys[j];
                    unitCharacter _char = _enemy.Character;
                    if (_char == null)
                        continue;

                    baseSkill _attack = _char.NewNormalAttack;
                    if (!_listEffect.Exists(x => x == _attack.EffectID))
                    {
                        _listEffect.Add(_attack.EffectID);
                    }
                    if (!_listEffect.Exists(x => x == _attack.SubEffectID))
                    {
                        _listEffect.Add(_attack.SubEffectID);
                    }
                    baseEnemy _character = _enemys[j];
                    unitAI _ai = _character.NewAI;
                    if (_ai != null)
                    {
                        foreach (AI _aiData in _ai.AIList)
                        {
                            foreach (int _effectID in _aiData.Skills)
                            {
                                baseSkill _skillData = ManagerData.GameData.GetSkill(_effectID);
                                if (!_listEffect.Exists(x => x == _skillData.EffectID))
                                {
                                    _listEffect.Add(_skillData.EffectID);
                                }
                                if (!_listEffect.Exists(x => x == _skillData.SubEffectID))
                                {
                                    _listEffect.Add(_skillData.SubEffectID);
                                }
                            }
                        }
                    }

                    foreach (var _enemyTalent in _char.TalentsForEnemy)
                    {
                        if (!_listEffect.Exists(x => x == _enemyTalent.EffectID))
                        {
                            _listEffect.Add(_enemyTalent.EffectID);
                        }
                        if (!_listEffect.Exists(x => x == _enemyTalent.SubEffectID))
                        {
                            _listEffect.Add(_enemyTalent.SubEffectID);
                        }
                    }
                }
            }

            // 初始化boss system
            InitBossIsComingUI();

            // A cached battle resumes at its last wave. For each wave from 1 up to FinalWave that
            // has IsRun set, the spawn root moves forward once, repeating what NextWaveSetup did
            // when those waves began. For example, FinalWave 3 with IsRun set on waves 1 and 3
            // moves the root twice. Wave 0 is excluded because entering it never moves the root.
            if (ManagerTempInfo.Temp.NewBattleCache.IsCacheExist() && ManagerTempInfo.Temp.NewBattleCache.FinalWave > 0)
            {
                BattleInfo.CurWave = ManagerTempInfo.Temp.NewBattleCache.FinalWave;
                for (int i = 1; i <= ManagerTempInfo.Temp.NewBattleCache.FinalWave; i++)
                {
                    if (BattleInfo.WaveList[i].IsRun)
                    {
                        SpawnPositionInfo.SpawnPointRootMoveNext();
                    }
                }
            }

            //preload drewn
            Vector3 _preloadPos = new Vector3(0f, -100f, 0f);
            // Each collected ID is played once at a point far below the field. Null or empty IDs
            // are skipped.
            for (int i = 0; i < _listEffect.Count; i++)
            {
                if (!string.IsNullOrEmpty(_listEffect[i]))
                {
                    VisualEffectSingleton.Instance.Play(_listEffect[i], _preloadPos, Vector3.zero, true, 0f);
                }
            }
            // 設定敵人資料
            
            InitEnemyData(BattleInfo.CurWave);
            
        }
        /// <summary>
        /// Fills the enemy slots for one wave. An index past the last wave logs an error and
        /// returns with nothing changed. The enemy leader skill is cleared first and then taken
        /// from the PVP cache, from the boss's character data, or from a default Init when BossIdx
        /// does not point into the enemy list. Slots past the wave's enemy count, or with no
        /// character, are set invalid. Every filled slot is set up, added to CTB and counted, and
        /// that count sizes the enemy positions.
        /// </summary>
        private void InitEnemyData(int inWave)
        {
            if (inWave >= BattleInfo.WaveList.Count)
            {
                Debug.LogError("InitEnemyData failed: wave not found " + inWave);
                return;
            }
            unitWave _data = BattleInfo.WaveList[inWave];
            List<baseEnemy> _enemys = _data.Enemys;

            int _aliveCount = 0;
            Singleton<LeaderSkillSingleton>.Instance.RemoveEnemyLeader();

            int _bossIdx = _data.BossIdx;
            if (BattleType == eBattleType.PVP)
            {
                EnemyLeaderData = ManagerTempInfo.Temp.NewBattleCache.GetEnemyLeaderData();
            }
            else
            {
                EnemyLeaderData = new LeaderSkillData();
                if (_bossIdx >= 0 && _bossIdx < _enemys.Count)
                {
                    // 有boss就用boss的隊長技
                    baseCharacter _data2 = ManagerData.GameData.GetCharacter(_enemys[_bossIdx].ID);
                    EnemyLeaderData.Init(ref _data2);
                }
                else
                {
                    // 沒有就用0
                    EnemyLeaderData.Init();
                }
            }
            Singleton<LeaderSkillSingleton>.Instance.InitEnemy(EnemyLeaderData);

            for (int i = 0; i < EnemyFighters.Count; i++)
            {
                if (i >= _enemys.Count)
                {
                    EnemyFighters[i].SetVaild(false);
                }
                else
                {
                    unitCharacter _char = _enemys[i].Character;
                    if (_char == null)
                    {
                        EnemyFighters[i].SetVaild(false);
                    }
                    else
                    {
                        // 設定對方圖鑑，強化能力
                        if (BattleType == eBattleType.PVP)
                            EnemyFighters[i].SetEnemyAlbumAbility(ManagerTempInfo.Temp.NewBattleCache.PvpData.AlbumList);

                        // IsBoss and IsTeamLeader both mean the slot index equals BossIdx, so a
                        // negative BossIdx leaves every slot as neither.
                        EnemyFighters[i].IsBoss = _data.BossIdx == i ? true : false;
                        EnemyFighters[i].IsTeamLeader = i == _bossIdx;
                        EnemyFighters[i].LeaderData = EnemyLeaderData;
                        EnemyFighters[i].SetInfo(_char, _enemys[i].NewEquip);
                        EnemyFighters[i].SetAI(_enemys[i].NewAI);
                        EnemyFighters[i].SetScale(_enemys[i].CharScale);

                        MyCTB.AddEnemy(EnemyFighters[i]);
                        ++_aliveCount;
                    }
                }
            }
            // Positions go to slots in order, skipping dead ones. With slots 0 and 2 filled and
            // slot 1 invalid, slot 0 gets position 0 and slot 2 gets position 1. The number of
            // slots not reported dead has to stay within the _aliveCount positions created here.
            SpawnPositionInfo.InitEnemyGroupPosition(_aliveCount);

            var index = 0;
            for (var i = 0; i < EnemyFighters.Count; i++)
            {
                if (EnemyFighters[i].IsDead)
                    continue;

                EnemyFighters[i].transform.position = SpawnPositionInfo.EnemySpawnPosition[index++].position;
            }

        }
        /// <summary>
        /// Instantiates the scenery prefab asynchronously and waits one frame at a time until the
        /// callback runs. The callback clears bWait even when the prefab is null, so a missing
        /// prefab still ends the wait, just with no scenery. On success the scenery is placed at a
        /// fixed position and rotation, its foreground child is hidden, and SceneObject is set.
        /// </summary>
        private IEnumerator InitScenery()
        {
            string _sceneName = MyLevelInfo.SceneryID;
            if (string.IsNullOrEmpty(_sceneName))
            {
                yield return 0;
            }

            bool bWait = true;
            ManagerBundle.GameBundle.InstantiatePrefabAsync(E_BundleKind.ScenePhotograph, _sceneName, (callback) =>
            {
                ManagerBundle.ReAssignShader(callback);
                if (callback != null)
                {
                    Transform _trans = callback.transform;
                    _trans.position = new Vector3(0, 2.18f, 23);
                    _trans.rotation = Quaternion.identity;
                    
                    ForegroundTrans = callback.transform.FindChild("foreground");
                    SetSceneObjectActive(false);
                    SceneObject = callback;
                }
                bWait = false;
            });

            while (bWait)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return 0;
        }
        /// <summary>
        /// The battle state supplies the starting items. LoadBattleCache, which runs later in
        /// Start, may overwrite the count, total and cooldown of each slot.
        /// </summary>
        private void InitItem ()
        {
            MyViewSystem.SetItemInfo(MyBattleState.GetInitItem());
        }

        /// <summary>
        /// Starts the player run, the camera pan and the enemy run together, each with its time
        /// divided by the current speed. It then shows the wave banner and leaves the rest to
        /// WaitFighterMoving. Player movement is skipped for waves after the first whose IsRun is
        /// false.
        /// </summary>
        private void StartWave()
        {
            // 戰隊往前進
            PlayerRunToNextField(E_RunMode.Attack, PlayerRunAttackTime / BattleHelper.GetNowSpeed);
            // 主鏡頭往前進
            MyBattleCam.PlayHorizontalMove(CameraStartMoveTime / BattleHelper.GetNowSpeed);
            // 敵方戰隊往前進(播動畫)
            EnemyRunToNextField(E_RunMode.Attack, EnemyRunAttackTime / BattleHelper.GetNowSpeed);

            ShowWaveHud();
            StartCoroutine(WaitFighterMoving());
        }
        /// <summary>
        /// Waits the scaled player run time, then checks at fixed-update steps until the enemies
        /// stop running, returns them to normal animation and re-sorts draw order. It does the same
        /// for the players and also sorts the HUD. After one more scaled second, a pre-wave talk
        /// plays only when PreChatID is positive and this battle and difficulty have no battle
        /// flag. The talk's end callback, or the else branch, continues with OnWavePerform.
        /// </summary>
        private IEnumerator WaitFighterMoving()
        {
            yield return new WaitForSeconds(PlayerRunAttackTime / BattleHelper.GetNowSpeed);

            // 等待敵人戰鬥員到定位
            while (BattleHelper.CheckFighterIsRunning(EnemyFighters))
            {
                yield return new WaitForFixedUpdate();
            }

            RearrangeSortingOrder();
            EnemyToNormal();
            yield return new WaitForEndOfFrame();

            // 等待我方戰鬥員到定位
            while (BattleHelper.CheckFighterIsRunning(PlayerFighters))
            {
                yield return new WaitForFixedUpdate();
            }

            PlayerToNormal();
            RearrangeSortingOrder();
            MyViewSystem.SortFighterHUD();

            yield return new WaitForSeconds(1f / BattleHelper.GetNowSpeed);

            int _chatPre = BattleInfo.WaveList[BattleInfo.CurWave].PreChatID;
            if (_chatPre > 0 && !ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                baseConversation _talkData = ManagerData.GameData.GetConversation(_chatPre);
                UGui.TalkPanel _panel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel", null);
                if (_panel != null)
                {
                    _panel.Play(_talkData, OnWavePerform);
                }
            }
            else
            {
                OnWavePerform();
            }
        }
        /// <summary>
        /// Waves with IsTalk take the boss path: the boss panel runs, then OnBossAppear switches to
        /// boss music, waits one second, and calls StartFighting. IsTalk decides this path, while
        /// StartFighting uses BossIdx to decide whether to send the boss-wave AI notice.
        /// </summary>
        private void OnWavePerform()
        {
            bool _isBoss = BattleInfo.WaveList[BattleInfo.CurWave].IsTalk;
            if (_isBoss)
            {
                ShowBossHud(OnBossAppear);
            }
            else
            {
                StartFighting();
            }
        }
        private void OnBossAppear()
        {
            StartCoroutine(ProcessBossAppear());
        }
        IEnumerator ProcessBossAppear()
        {
            AudioSingleton.Instance.PlayBGM(InfoSP.MusicBossBattle, false, true, 0.3f);

            yield return new WaitForSeconds(1f);
            StartFighting();
        }
        /// <summary>
        /// The guard makes repeat calls do nothing while a fight is running or after game over.
        /// ShowWaveHud and PvPStartGame depend on it for PVP: the flag is set true so the normal
        /// path stops here, then cleared just before the VS callback calls in. The rest resets the
        /// CTB round count, starts a round, shows the fight UI and fighter info, resets player
        /// attack counts, and notifies the AI of the wave start, plus the boss-wave start when
        /// BossIdx is 0 or more.
        /// </summary>
        private void StartFighting()
        {
            if (bStartFight || bGameOver)
                return;

            bStartFight = true;

            MyCTB.ResetRoundCount();
            MyCTB.SetSystemStatus(eBattleStatus.STARTROUND);
            MyViewSystem.UpdateFighterInfoHUDPosition();

            MyViewSystem.ShowBattleUI(true);
            MyViewSystem.ShowBattleUITween(true);
            MyViewSystem.UpdateFighterUpUI();

            MyViewSystem.SetFighterInfoVisable(true); // show all fighter info
            MyViewSystem.ShowFighterInfoUI(true, 0f);

            BattleHelper.ResetAttackCountRound(PlayerFighters);
            // Notify FighterAI
            NotifyFighterAI(E_LaunchTiming.WaveStart);
            if (BattleInfo.WaveList[BattleInfo.CurWave].BossIdx >= 0)
                NotifyFighterAI(E_LaunchTiming.BossWaveStart);

            // Send notify to wolrd
            Util.FrameworkManager.Instance.SendMessage("BattleStart");

            Singleton<LeaderSkillSingleton>.Instance.ShowLeaderHint();
        }

        /// <summary>
        /// Does nothing unless a fight is running. CTB returns to waiting with its attacker and
        /// sign state cleared, and the fight UI is hidden. An after-wave talk then plays under the
        /// same conditions as the pre-wave talk, and either the talk's callback or the else branch
        /// starts the enemy retreat.
        /// </summary>
        public void EndFighting()
        {
            if (!bStartFight)
                return;

            bStartFight = false;

            MyCTB.SetSystemStatus(eBattleStatus.WAITING);
            MyCTB.ClearAttacker();
            MyCTB.ClearSignSymbol();

            MyViewSystem.ShowBattleUITween(false);
            MyViewSystem.ShowFighterInfoUI(false, 0f);
            MyViewSystem.SetHudSignSymbol(false);

            int _chatAfter = BattleInfo.WaveList[BattleInfo.CurWave].AftChatID;
            if (_chatAfter > 0 && !ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                baseConversation _talkData = ManagerData.GameData.GetConversation(_chatAfter);
                UGui.TalkPanel _panel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel", null);
                if (_panel != null)
                {
                    _panel.Play(_talkData, EnemyRetreat);
                }
            }
            else
            {
                EnemyRetreat();
            }
        }
        private void EnemyRetreat()
        {
            StartCoroutine(ProcessEnemyRetrest());
        }
        /// <summary>
        /// Advances the 0-based wave index and wins the battle once it reaches TotalWave. With 3
        /// waves, finishing wave 2 makes CurWave 3 and calls GameEnd(true).
        /// </summary>
        private void EndWave()
        {
            ++BattleInfo.CurWave;
            if (BattleInfo.CurWave >= BattleInfo.TotalWave)
            {
                GameEnd(true);
            }
            else
            {
                NextWaveSetup();
            }
        }
        /// <summary>
        /// Moves the spawn root forward when the new wave has IsRun set. It then saves and uploads
        /// progress while CurWave already points at the new wave, so a resumed battle starts at
        /// this wave. Only after that are the enemy slots refilled and the wave started.
        /// </summary>
        private void NextWaveSetup()
        {
            bool _IsPlayerRun = MyLevelInfo.Waves[BattleInfo.CurWave].IsRun;
            if (_IsPlayerRun)
            {
                SpawnPositionInfo.SpawnPointRootMoveNext();
            }

            SaveBattleCache();
            SendBattleCacheToServer();

            InitEnemyData(BattleInfo.CurWave);
            StartWave();
        }
        /// <summary>
        /// Runs once per battle, and later calls return at once. Speed returns to 1 and speed-up is
        /// turned off before CTB exits. Both sides get SetFighterSuperMan(true), the battle UI is
        /// hidden, the camera plays its reset movement, and the battle state receives the result.
        /// </summary>
        public void GameEnd(bool bWin)
        {
            if (bGameOver)
                return;

            bGameOver = true;
            bVictory = bWin;

            SetTimeScale(1f);
            BattleHelper.IsSpeedUp = false;

            MyCTB.ExitSystem();

            // fix fighters missing from normals
            BattleHelper.SetFighterSuperMan(EnemyFighters, true);
            BattleHelper.SetFighterSuperMan(PlayerFighters, true);

            //Hide all Battle UI
            MyViewSystem.ShowBattleUI(false);
            // 恢復鏡頭
            MyBattleCam.PlayMovement(eCameraMovementType.Original);
            //Auto start
            MyBattleState.GameEnd(bVictory);
        }
        #region - Cheat -
        private bool bCheatWin = false;
        public bool IsCheatWin { get { return bCheatWin; } }
        /// <summary>
        /// bCheatWin is set after GameEnd returns, so anything reading IsCheatWin during GameEnd
        /// still sees false.
        /// </summary>
        public void CheatWin()
        {
            GameEnd(true);
            bCheatWin = true;
        }

        /// <summary>
        /// Removes the enemies from CTB's list and ends the fight, which leads through the retreat
        /// to EndWave. When no fight is running, EndFighting returns at once and only the list
        /// clearing happens.
        /// </summary>
        public void CheatNextWave()
        {
            MyCTB.ClearEnemyList(EnemyFighters);
            EndFighting();
        }

        public void OnPlayerRivive()
        {
            StartCoroutine(ProcessRivive());
        }
        /// <summary>
        /// Revives each player fighter half a second in. After two more seconds it clears both the
        /// start and game-over flags so StartFighting's guard lets the fight begin again.
        /// </summary>
        IEnumerator ProcessRivive()
        {
            yield return new WaitForSeconds(0.5f);

            int i = 0;
            while (i < PlayerFighters.Count)
            {
                FighterRevive(PlayerFighters[i]);
                i++;
            }
            yield return new WaitForSeconds(2f);

            bStartFight = bGameOver = false;

            StartFighting();
        }

        /// <summary>
        /// Skips empty slots and assigns TempTotalHP to Hp directly, without going through
        /// UpdateHitPoint.
        /// </summary>
        public void PlayerFullHp()
        {
            for (int i = 0; i < PlayerFighters.Count; i++)
            {
                if (PlayerFighters[i].IsEmpty)
                    continue;

                PlayerFighters[i].Hp = PlayerFighters[i].TempTotalHP;
            }
        }
        #endregion



        /// <summary>
        /// Only dead, non-empty fighters are revived. Each revived fighter is added back to CTB on
        /// its own side and its HUD entry is refreshed.
        /// </summary>
        public void FighterRevive(FighterCommander inFighter)
        {
            if (inFighter == null || inFighter.IsEmpty || !inFighter.IsDead)
                return;

            inFighter.Revive();
            if (inFighter.IsPlayer)
                MyCTB.AddPlayer(inFighter);
            else
                MyCTB.AddEnemy(inFighter);
            MyViewSystem.UpdateFighterInfoHUD(inFighter);
        }
        // 離開戰鬥畫面確認
        public void Confirm_Leave()
        {
            // Resets speed to 1 before the battle state handles the exit.
            SetTimeScale(1f);
            MyBattleState.OnExitConfirm();
        }
        /// <summary>
        /// Enemies run back to spawn over the scaled retreat time. The wait happens only when
        /// another wave follows, so on the last wave EndWave and the victory come at once. With
        /// TotalWave 3, CurWave 1 waits because 1 + 1 &lt; 3, and CurWave 2 does not.
        /// </summary>
        IEnumerator ProcessEnemyRetrest()
        {
            float _duration = EnemyRetreatTime / BattleHelper.GetNowSpeed;

            // 敵方戰隊往後退
            EnemyRunToNextField(E_RunMode.Retreat, _duration);

            if (BattleInfo.CurWave + 1 < BattleInfo.TotalWave)
            {
                yield return new WaitForSeconds(_duration);
            }
            
            EndWave();
        }
        // 戰隊走到定位
        private void PlayerRunToNextField(E_RunMode inMode, float duration)
        {
            // Wave 0 always moves, and later waves move only with IsRun. Attack uses the battle
            // positions and any other mode uses the spawn positions. Positions are taken in order
            // by non-empty fighters, so for slots {A, empty, B}, A goes to position 0 and B to
            // position 1.
            bool _IsPlayerRun = BattleInfo.CurWave == 0 ? true : BattleInfo.WaveList[BattleInfo.CurWave].IsRun;
            if (!_IsPlayerRun)
                return;

            Transform[] _position;
            switch(inMode)
            {
                case E_RunMode.Attack:
                    _position = SpawnPositionInfo.PlayerBattlePosition;
                    break;
                default:
                case E_RunMode.Retreat:
                    _position = SpawnPositionInfo.PlayerSpawnPosition;
                    break;
            }

            int idx = 0, pick = 0;
            for (idx = 0; idx < PlayerFighters.Count; idx++)
            {
                if (PlayerFighters[idx].IsEmpty)
                    continue;

                Vector3 _pos = _position[pick++].position;
                PlayerFighters[idx].PlayRunning(_pos, duration);
            }
        }
        /// <summary>
        /// Attack jumps every fighter that BattleHelper picks as available to the middle point. Any
        /// other mode jumps fighters that are neither dead nor empty back to the battle positions
        /// in order, skipping as PlayerRunToNextField does.
        /// </summary>
        private void PlayerJumpToCenter(E_RunMode inMode, float duration)
        {
            switch (inMode)
            {
                case E_RunMode.Attack:
                    Vector3 _pos = SpawnPositionInfo.MiddlePosition.position;
                    List<FighterCommander> _listPlayer = BattleHelper.PickAvailableFighter(PlayerFighters);
                    for (int i = 0; i < _listPlayer.Count; i++)
                    {
                        _listPlayer[i].PlayJump(_pos, duration);
                    }
                    break;
                default:
                case E_RunMode.Retreat:
                    Transform[] _position = SpawnPositionInfo.PlayerBattlePosition;
                    int index = 0, idx = 0;
                    for (idx = 0; idx < PlayerFighters.Count; idx++)
                    {
                        if (PlayerFighters[idx].IsDead || PlayerFighters[idx].IsEmpty)
                            continue;

                        PlayerFighters[idx].PlayJump(_position[index++].position, duration);
                    }
                    break;
            }
        }
        // 敵方戰鬥員走到戰鬥位置
        private void EnemyRunToNextField(E_RunMode inMode, float duration)
        {
            // Attack gives the battle positions in order to fighters that are not dead. Retreat
            // sends every slot, dead or not, to the spawn position with its own index and turns
            // off its death effect, so EnemySpawnPosition needs as many entries as EnemyFighters.
            Transform[] _position;
            switch (inMode)
            {
                case E_RunMode.Attack:
                    _position = SpawnPositionInfo.EnemyBattlePosition;
                    int index = 0, idx = 0;
                    for (idx = 0; idx < EnemyFighters.Count; idx++)
                    {
                        if (EnemyFighters[idx].IsDead)
                            continue;

                        Vector3 _pos = _position[index++].position;
                        EnemyFighters[idx].PlayRunning(_pos, duration);
                    }
                    break;
                default:
                case E_RunMode.Retreat:
                    _position = SpawnPositionInfo.EnemySpawnPosition;
                    for (int i = 0; i < EnemyFighters.Count; i++)
                    {
                        Vector3 _pos = _position[i].position;
                        EnemyFighters[i].PlayRunning(_pos, duration);
                        EnemyFighters[i].SetDeadEffect(false);
                    }
                    break;
            }
        }
        private void EnemyJumpToCenter(E_RunMode inMode, float duration)
        {
            // Retreat jumps each available enemy to the spot where it already stands.
            List<FighterCommander> _listEnemy = BattleHelper.PickAvailableFighter(EnemyFighters);
            switch (inMode)
            {
                case E_RunMode.Attack:
                    Vector3 _pos = SpawnPositionInfo.MiddlePosition.position;
                    for (int i = 0; i < _listEnemy.Count; i++)
                    {
                        _listEnemy[i].PlayJump(_pos, duration);
                    }
                    break;
                default:
                case E_RunMode.Retreat:
                    for (int i = 0; i < _listEnemy.Count; i++)
                    {
                        _listEnemy[i].PlayJump(_listEnemy[i].GetTransform().position, duration);
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets every slot, dead and empty ones included, passing the middle point to
        /// RecoverNormalAnimation.
        /// </summary>
        public void PlayerToNormal()
        {
            Vector3 _middlePos = SpawnPositionInfo.MiddlePosition.position;
            for (int idx = 0; idx < PlayerFighters.Count; idx++)
            {
                PlayerFighters[idx].RecoverNormalAnimation(_middlePos);
            }
        }
        /// <summary>
        /// With bCheck true, dead and empty fighters are skipped. Otherwise every slot is told to
        /// play the animation.
        /// </summary>
        public void PlayerPlayAnimation(E_Anim inAnim, bool bLoop, bool bCheck = false)
        {
            for (int idx = 0; idx < PlayerFighters.Count; idx++)
            {
                if (bCheck && (PlayerFighters[idx].IsDead || PlayerFighters[idx].IsEmpty))
                    continue;

                PlayerFighters[idx].PlaySpecifyAnimation(inAnim, true);
            }
        }
        /// <summary>
        /// Cats play Daze2 and dogs play Daze1, each only when the skeleton has that animation.
        /// Fighters of other creature types are left unchanged.
        /// </summary>
        public void PlayerPlayDaze(bool bLoop, bool bCheckAlive)
        {
            for (int idx = 0; idx < PlayerFighters.Count; idx++)
            {
                if (bCheckAlive && (PlayerFighters[idx].IsDead || PlayerFighters[idx].IsEmpty))
                    continue;

                if (PlayerFighters[idx].MyCreatureType == eCreatureType.Cat)
                {
                    if (PlayerFighters[idx].SkeletonAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze2)))
                        PlayerFighters[idx].PlaySpecifyAnimationRecovery(E_Anim.Daze2);
                }
                else if (PlayerFighters[idx].MyCreatureType == eCreatureType.Dog)
                {
                    if (PlayerFighters[idx].SkeletonAnim.IsAnimationExist(ManagerInfo.Animation(E_Anim.Daze1)))
                        PlayerFighters[idx].PlaySpecifyAnimationRecovery(E_Anim.Daze1);
                }
                
            }
        }

        public void EnemyToNormal()
        {
            Vector3 _middlePos = SpawnPositionInfo.MiddlePosition.position;
            for (int idx = 0; idx < EnemyFighters.Count; idx++)
            {
                EnemyFighters[idx].RecoverNormalAnimation(_middlePos);
            }
        }

        public void EnemyPlayAnimation(E_Anim inAnim, bool bLoop)
        {
            for (int idx = 0; idx < EnemyFighters.Count; idx++)
            {
                if (EnemyFighters[idx].IsDead || EnemyFighters[idx].IsEmpty)
                    continue;

                EnemyFighters[idx].PlaySpecifyAnimation(inAnim, bLoop);
            }
        }
        public void EnemyPlayAnimationRecovery(E_Anim inAnim)
        {
            for (int idx = 0; idx < EnemyFighters.Count; idx++)
            {
                if (EnemyFighters[idx].IsDead || EnemyFighters[idx].IsEmpty)
                    continue;

                EnemyFighters[idx].PlaySpecifyAnimationRecovery(inAnim);
            }
        }
        private void BossPlayAnimation(E_Anim inAnim, bool bLoop)
        {
            for (int idx = 0; idx < EnemyFighters.Count; idx++)
            {
                if (!EnemyFighters[idx].IsBoss || EnemyFighters[idx].IsDead || EnemyFighters[idx].IsEmpty)
                    continue;

                EnemyFighters[idx].PlaySpecifyAnimation(inAnim, bLoop);
            }
        }
        /// <summary>
        /// Returns the duration from the first boss that is neither dead nor empty, or 1 second
        /// when no such boss exists.
        /// </summary>
        private float GetBossAnimationDuration(E_Anim inAnim)
        {
            for (int idx = 0; idx < EnemyFighters.Count; idx++)
            {
                if (!EnemyFighters[idx].IsBoss || EnemyFighters[idx].IsDead || EnemyFighters[idx].IsEmpty)
                    continue;

                return EnemyFighters[idx].GetAnimationDuration(inAnim);
            }

            return 1f;
        }
        // ai
        private void NotifyFighterAI(E_LaunchTiming eType)
        {
            // Enemies are notified before players, dead fighters on both sides are skipped, and
            // null is passed as the second argument.
            for (int i = 0; i < EnemyFighters.Count; ++i)
            {
                if (EnemyFighters[i].IsDead)
                    continue;

                EnemyFighters[i].ApplyAI(eType, null);
            }

            for (int i = 0; i < PlayerFighters.Count; ++i)
            {
                if (PlayerFighters[i].IsDead)
                    continue;

                PlayerFighters[i].ApplyAI(eType, null);
            }
        }

        /// <summary>
        /// By default only Sys_TimeUtility.TimeScale changes and Unity's Time.timeScale stays as it
        /// is. With _fixedTimeScale false, Time.timeScale is set instead, which also stretches or
        /// shrinks WaitForSeconds. _setTimeScale decides whether the TimeScale field records the
        /// value. For example, SetTimeScale(2f, false, false) doubles Unity time and leaves
        /// TimeScale unchanged.
        /// </summary>
        public void SetTimeScale(float _timeScale, bool _fixedTimeScale = true, bool _setTimeScale = true)
        {
            if (_setTimeScale)
            {
                TimeScale = _timeScale;
            }
            if (_fixedTimeScale)
            {
                Sys_TimeUtility.TimeScale = _timeScale;
            }
            else
            {
                Time.timeScale = _timeScale;
            }
        }

        /// <summary>
        /// In standalone mode the main manager and the AssetBundleManager are destroyed and the
        /// active scene is reloaded, so the battle starts again from Awake. Otherwise the map
        /// bundle is unloaded and the game changes to the scene stored as PreSceneIdx.
        /// </summary>
        public void BattleEndChangeScene()
        {
            //Clean up spped up setting.
            BattleHelper.IsSpeedUp = false;

            if (IsStandaloneMode())
            {
                // standalone, reload current scene
                ManagerMain.IsReady = false;
                Destroy(ManagerMain.GameMain.gameObject);

                AssetBundles.AssetBundleManager _bundle = AssetBundles.AssetBundleManager.Instance;
                if (_bundle != null)
                {
                    Destroy(_bundle.gameObject);
                    AssetBundles.AssetBundleManager.Instance = null;
                }

                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            else
            {
                ManagerBundle.GameBundle.UnLoadMap(MyLevelInfo.SceneryID);

                
                int _preScene = ManagerTempInfo.Temp.NewBattleCache.PreSceneIdx;
                // The stored index is shifted by one before the cast, so a stored 0 selects the
                // E_Scene with value 1.
                E_Scene _preIdx = (E_Scene)(_preScene + 1);
                ManagerMain.GameMain.ChangeScene(_preIdx);
            }
        }

        public void ShowWaveHud()
        {
            if (BattleType == eBattleType.PVP)
            {
                // Setting this makes the StartFighting call reached through WaitFighterMoving
                // return early, so in PVP the fight begins only when the VS display calls
                // PvPStartGame.
                bStartFight = true;
                MyViewSystem.ShowVsUI(PvPStartGame);
            }
            else
            {
                // Other modes show the wave counter, and a wave with IsTalk switches to alert
                // music first.
                bool _isBossWave = BattleInfo.WaveList[BattleInfo.CurWave].IsTalk;
                if (_isBossWave)
                {
                    AudioSingleton.Instance.PlayBGM(InfoSP.MusicAlertBattle, false, true, 2f);
                }

                MyViewSystem.ShowWave(_isBossWave, BattleInfo.CurWave, BattleInfo.TotalWave);
            }
        }
        private void PvPStartGame()
        {
            bStartFight = false;
            StartFighting();
        }
        /// <summary>
        /// The boss panel appears only when this battle and difficulty have no battle flag and
        /// BossIdx points at an enemy with a character. The panel is initialised again only when it
        /// holds a different boss, and then it runs the callback. In every other case the callback
        /// runs at once, so the fight still starts.
        /// </summary>
        private void ShowBossHud(Action inCallback)
        {
            MyViewSystem.ShowAlertHud(false);
            
            if (!ManagerSave.Flags.HasBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty))
            {
                unitWave _data = BattleInfo.WaveList[BattleInfo.CurWave];

                int _bossIdx = _data.BossIdx;
                if (_bossIdx >= 0 && _data.Enemys.Count > _bossIdx)
                {
                    unitCharacter _character = _data.Enemys[_bossIdx].Character;
                    if (_character != null)
                    {
                        BossIsComing _uiDisplay = UGui.CanvasControl.Instance.ShowPanel<BossIsComing>("UGuiPrefabs/BossIsComing", null);
                        if (_uiDisplay != null)
                        {
                            if (!_uiDisplay.CheckIsSameBoss(_character.DataID))
                            {
                                _uiDisplay.Init(_character, BattleInfo.WaveList[BattleInfo.CurWave].Text);
                            }
                            _uiDisplay.ShowBossHud(inCallback);
                            return;
                        }
                    }
                }
            }

            if (inCallback != null)
                inCallback();
        }
        private void InitBossIsComingUI()
        {
            // Scans waves from last to first and sets up the panel for the last IsTalk wave that
            // has a valid boss with a character, stopping at the first success. CheckIsSameBoss in
            // ShowBossHud can then match that boss and skip a second Init.
            for (int i = BattleInfo.TotalWave - 1; i >= 0; --i)
            {
                unitWave _data = BattleInfo.WaveList[i];
                if (_data.IsTalk)
                {
                    int _bossIdx = _data.BossIdx;
                    if (_bossIdx >= 0 && _data.Enemys.Count > _bossIdx)
                    {
                        unitCharacter _character = BattleInfo.WaveList[i].Enemys[_bossIdx].Character;
                        if (_character != null)
                        {
                            BossIsComing _uiDisplay = UGui.CanvasControl.Instance.ShowPanel<BossIsComing>("UGuiPrefabs/BossIsComing", null);
                            if (_uiDisplay != null)
                            {
                                _uiDisplay.Init(_character, BattleInfo.WaveList[i].Text);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts both sides together by height, highest first, and assigns sort orders 0, 5, 10 and
        /// so on, so lower fighters are given higher orders. Fighters at y 2, 1 and 0 get 0, 5 and
        /// 10. Each fighter's effect scale is refreshed at the same time.
        /// </summary>
        private void RearrangeSortingOrder()
        {
            List<FighterCommander> _list = new List<FighterCommander>();
            _list.AddRange(EnemyFighters);
            _list.AddRange(PlayerFighters);
            var _orderByList = _list.OrderByDescending(x => x.GetTransform().position.y);

            int _index = 0;
            foreach (var _item in _orderByList)
            {
                _item.SetSortOrder(_index * 5);
                _item.RefreshVfxScale();
                ++_index;
            }

            _list.Clear();
        }

        // GA 中途離開戰鬥
        private void OnApplicationQuit()
        {
            // Unity calls OnApplicationQuit when the application closes, including in the middle
            // of a battle, and the quit is logged through ManagerInfo.
            ManagerInfo.ValvatecLog("GameBattleMode", "OnApplicationQuit", ManagerInfo.LogType.Normal);
        }

        // 戰鬥進度暫存
        // useEnemyData == true時，敵人狀態會被寫入。
        public void SaveBattleCache(bool useEnemyData = false)
        {
            // Writes progress into the temporary cache: wave, round counts, drop count, item
            // counts, totals and cooldowns, fighter state, and condition data. Standalone mode
            // skips all of it. UseFirstWave is what LoadBattleCache checks before restoring. Enemy
            // state is written every time, and useEnemyData only records whether loading should
            // apply it.
            if (MyStandalone != null && MyStandalone.IsStandaloneMode())
                return;

            ManagerTempInfo.Temp.NewBattleCache.UseFirstWave = true;
            ManagerTempInfo.Temp.NewBattleCache.FinalWave = BattleInfo.CurWave;
            // 回合數
            ManagerTempInfo.Temp.NewBattleCache.NowRound = MyCTB.WaveRound;
            ManagerTempInfo.Temp.NewBattleCache.TotalRound = MyCTB.TotalRound;
            ManagerTempInfo.Temp.NewBattleCache.CurDropCount = CurDropGift;
            // 道具資料
            ManagerTempInfo.Temp.NewBattleCache.SetItemCache(MyViewSystem.MyItemController.ItemCountList, MyViewSystem.MyItemController.ItemTotalCount , MyViewSystem.MyItemController.ItemCD);
            // 戰鬥員血量、狀態數據
            ManagerTempInfo.Temp.NewBattleCache.SetPlayerCache(PlayerFighters);
            ManagerTempInfo.Temp.NewBattleCache.UseEnemyData = useEnemyData;
            ManagerTempInfo.Temp.NewBattleCache.SetEnemyCache(EnemyFighters);
            // 戰鬥攻略指標
            ManagerTempInfo.Temp.NewBattleCache.SetBattleConditionCache(this);
        }
        /// <summary>
        /// Uploads the cache built by SaveBattleCache, so it has to run after a save, as in
        /// NextWaveSetup. It is skipped in standalone mode and until the MainPart2 tutorial step is
        /// finished. The callback logs success only after ServerCallbackCheck passes.
        /// </summary>
        public void SendBattleCacheToServer()
        {
            if (MyStandalone != null && MyStandalone.IsStandaloneMode())
                return;

            if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2))
                return;

            // 戰鬥資料上傳.
            ManagerConnect.Battle.BattleSetWave(ManagerTempInfo.Temp.NewBattleCache.GetCache(), (callback) =>
            {
                string _cmd = "BattleSaveCache";
                if (!ManagerInfo.ServerCallbackCheck(_cmd, callback))
                    return;

                ManagerInfo.ValvatecLog(_cmd, "success " + callback.ToString(), ManagerInfo.LogType.Normal);
            });
        }

        // 戰鬥進度叫用
        private void LoadBattleCache()
        {
            // Restores saved progress onto the fighters created in InitWarData. It is skipped in
            // standalone mode, when no cache exists, or when UseFirstWave is false. The item
            // arrays are walked by the length of the count array, so the total and cooldown arrays
            // must be at least that long.
            if (IsStandaloneMode())
                return;

            if (!ManagerTempInfo.Temp.NewBattleCache.IsCacheExist() || !ManagerTempInfo.Temp.NewBattleCache.UseFirstWave)
                return;
            // 回合數
            MyCTB.WaveRound = ManagerTempInfo.Temp.NewBattleCache.NowRound;
            MyCTB.TotalRound = ManagerTempInfo.Temp.NewBattleCache.TotalRound;
            CurDropGift = ManagerTempInfo.Temp.NewBattleCache.CurDropCount;
            TotalGiftCount = ManagerTempInfo.Temp.NewBattleCache.RewardCount;
            MyViewSystem.SetDripGiftCount(CurDropGift);
            // 道具資料
            int[] _itemCount = ManagerTempInfo.Temp.NewBattleCache.ItemCache.UseItemCount;
            int[] _itemTotal = ManagerTempInfo.Temp.NewBattleCache.ItemCache.TotalItemCount;
            float[] _itemCD = ManagerTempInfo.Temp.NewBattleCache.ItemCache.ItemCD;
            for (int i = 0; i < _itemCount.Length; i++)
            {
                MyViewSystem.MyItemController.SetItemDataCount(i, _itemCount[i]);
                MyViewSystem.MyItemController.SetItemDataTotal(i, _itemTotal[i]);
                MyViewSystem.MyItemController.SetCDData(i, _itemCD[i]);
            }

            // CurWave already holds the cached FinalWave from InitWarData. For a wave that runs,
            // or for wave 0, players start at the spawn positions because StartWave will run them
            // forward. Otherwise they are placed straight at the battle positions, skipping empty
            // slots, since StartWave will not move them.
            if (BattleInfo.WaveList[BattleInfo.CurWave].IsRun || BattleInfo.CurWave == 0)
            {
                // 戰鬥員位置
                for (int i = 0; i < PlayerFighters.Count; i++)
                {
                    PlayerFighters[i].transform.position = SpawnPositionInfo.PlayerSpawnPosition[i].position;
                }
            }
            else
            {
                int idx = 0, pick = 0;
                for (idx = 0; idx < PlayerFighters.Count; idx++)
                {
                    if (PlayerFighters[idx].IsEmpty)
                        continue;

                    PlayerFighters[idx].transform.position = SpawnPositionInfo.PlayerBattlePosition[pick++].position;
                }
            }

            // 移動場景
            if (BattleInfo.CurWave != 0)
            {
                // For a resumed wave past the first, the camera pan finishes at once with zero
                // duration.
                MyBattleCam.PlayHorizontalMove(0f);
            }
            
            // Cache entries pair with fighters by list index, and fighters beyond the cached count
            // are left as built. HP is restored by passing TempTotalHP minus the saved Hp to
            // UpdateHitPoint, so a total of 1000 and a saved 640 gives 360.
            for (int i = 0; i < PlayerFighters.Count; i++)
            {
                if (ManagerTempInfo.Temp.NewBattleCache.PlayerCache.Count <= i)
                    break;
                if (PlayerFighters[i].IsEmpty)
                    continue;

                NewBattleCache.FighterCacheData _fighterData = ManagerTempInfo.Temp.NewBattleCache.PlayerCache[i];
                PlayerFighters[i].SetSkillAttack(_fighterData.UseSkillAtk);
                PlayerFighters[i].UpdateHitPoint(PlayerFighters[i].TempTotalHP - _fighterData.Hp, false, false, false, false);
                PlayerFighters[i].AddAngryValue(_fighterData.Mp);
                PlayerFighters[i].SwitchProperty(_fighterData.eProperty);

                PlayerFighters[i].LeaderData.Counter = _fighterData.LeaderSkillCounter;

                foreach (var item in _fighterData.BuffMap)
                {
                    BattleHelper.AddBuffByData(PlayerFighters[i], item.Value, item.Key, true);
                }
                foreach (var item in _fighterData.DebuffMap)
                {
                    BattleHelper.AddBuffByData(PlayerFighters[i], item.Value, item.Key, false);
                }
            }
            // Enemy state is applied only when the save asked for it, and only HP, property and
            // buffs are restored for enemies.
            if (ManagerTempInfo.Temp.NewBattleCache.UseEnemyData)
            {
                for (int i = 0; i < EnemyFighters.Count; i++)
                {
                    if (ManagerTempInfo.Temp.NewBattleCache.EnemyCache.Count <= i)
                        break;
                    if (EnemyFighters[i].IsEmpty)
                        continue;

                    NewBattleCache.FighterCacheData _fighterData = ManagerTempInfo.Temp.NewBattleCache.EnemyCache[i];
                    EnemyFighters[i].UpdateHitPoint(EnemyFighters[i].TempTotalHP - _fighterData.Hp, false, false, false, false);
                    EnemyFighters[i].SwitchProperty(_fighterData.eProperty);

                    foreach (var item in _fighterData.BuffMap)
                    {
                        BattleHelper.AddBuffByData(EnemyFighters[i], item.Value, item.Key, true);
                    }
                    foreach (var item in _fighterData.DebuffMap)
                    {
                        BattleHelper.AddBuffByData(EnemyFighters[i], item.Value, item.Key, false);
                    }
                }
            }
            // 攻略用資料叫用
            UseItemList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemList);
            UseItemToBossList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemToBossList);
            UseSkillList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillList);
            UseSkillToBossList = new List<int>(ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillToBossList);
            UseItemCount = ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseItemCount;
            UseSkillCount = ManagerTempInfo.Temp.NewBattleCache.ConditionData.UseSkillCount;
        }

        /// <summary>
        /// Returns true if any enemy slot is not reported dead, including slots left unfilled in
        /// this wave.
        /// </summary>
        public bool IsEnemyAlive()
        {
            for (int i = 0; i < EnemyFighters.Count; i++)
            {
                if (!EnemyFighters[i].IsDead)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// CurWave is 0-based, so with 3 waves index 2 is the final wave. IsBeforeFinalWave is also
        /// true on the final wave, which is why PerformDropItem tests IsFinalWave first.
        /// </summary>
        public bool IsFinalWave()
        {
            return BattleInfo.CurWave >= (BattleInfo.TotalWave - 1);
        }
        public bool IsBeforeFinalWave()
        {
            return BattleInfo.CurWave >= (BattleInfo.TotalWave - 2);
        }
        // 小遊戲開始前的表演
        public void ProcessLittleGameReady(E_AddFuncType inType)
        {
            // Both sides get SetFighterSuperMan(true) before a minigame, and ProcessLittleGameEnd
            // sets it back to false. Only Tangle has a ready animation: players that are not dead
            // or empty, and living enemies, play Charge.
            BattleHelper.SetFighterSuperMan(EnemyFighters, true);
            BattleHelper.SetFighterSuperMan(PlayerFighters, true);

            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    PlayerPlayAnimation(E_Anim.Charge, true, true);
                    EnemyPlayAnimation(E_Anim.Charge, true);
                    break;
                case E_AddFuncType.ScreamDuck:
                    break;
                case E_AddFuncType.PropertyRoller:
                    break;
                case E_AddFuncType.HealingChich:
                    break;
            }
        }
        // 小遊戲開始後的表演
        public void ProcessLittleGameStart(E_AddFuncType inType)
        {
            // For Tangle, both sides jump to the middle in 0.3 seconds and the available players'
            // effects are hidden. ProcessLittleGameTangle shows them again.
            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    PlayerJumpToCenter(E_RunMode.Attack, 0.3f);
                    EnemyJumpToCenter(E_RunMode.Attack, 0.3f);
                    List<FighterCommander> _listPlayer = BattleHelper.PickAvailableFighter(PlayerFighters);
                    for (int i = 0; i < _listPlayer.Count; i++)
                    {
                        _listPlayer[i].SetVfxVisable(false);
                    }
                    break;
                case E_AddFuncType.ScreamDuck:
                    break;
                case E_AddFuncType.PropertyRoller:
                    break;
                case E_AddFuncType.HealingChich:
                    break;
            }
        }
        // 小遊戲結束後的表演
        public void ProcessLittleGameEnd(E_AddFuncType inType, eLittleGameResult inScore, int inValue)
        {
            BattleHelper.SetFighterSuperMan(EnemyFighters, false);
            BattleHelper.SetFighterSuperMan(PlayerFighters, false);

            // Tangle, PropertyRoller and HealingChich run as coroutines that wait before acting,
            // while ScreamDuck applies its effect at once.
            switch (inType)
            {
                case E_AddFuncType.Tangle:
                    StartCoroutine(ProcessLittleGameTangle(inScore, inValue));
                    break;
                case E_AddFuncType.ScreamDuck:
                    ProcessLittleGameScreamDuck(inScore, inValue);
                    break;
                case E_AddFuncType.PropertyRoller:
                    StartCoroutine(ProcessLittleGameRoller(inScore, inValue));
                    break;
                case E_AddFuncType.HealingChich:
                    StartCoroutine(ProcessLittleGameChick(inScore, inValue));
                    break;
            }
        }
        /// <summary>
        /// With a duration of 1 and a jump of 0.2, players jump back over 0.2 s, daze, and get
        /// their effects back. After 1 − 0.2 − 0.2 = 0.6 s the enemies jump in place for 1 s. After
        /// that second, each available enemy's current Hp is converted with inValue as a percent
        /// through TransferValueAmount, and the result is passed to UpdateHitPoint.
        /// </summary>
        IEnumerator ProcessLittleGameTangle(eLittleGameResult inScore, int inValue)
        {
            // 結束表演
            float _duration = 1f;

            float _playerJump = 0.2f;
            PlayerJumpToCenter(E_RunMode.Retreat, _playerJump);

            yield return new WaitForSeconds(_playerJump);

            PlayerPlayDaze(true, true);
            // 撿出存活的我方戰鬥員，恢復特效顯示
            List<FighterCommander> _listPlayer = BattleHelper.PickAvailableFighter(PlayerFighters);
            for (int i = 0; i < _listPlayer.Count; i++)
            {
                _listPlayer[i].SetVfxVisable(true);
            }
            yield return new WaitForSeconds(_duration - _playerJump - 0.2f);

            EnemyJumpToCenter(E_RunMode.Retreat, _duration);

            yield return new WaitForSeconds(_duration);
            // 撿出存活的敵方戰鬥員，播動畫跟計算血量
            List<FighterCommander> _listEnemy = BattleHelper.PickAvailableFighter(EnemyFighters);
            for (int i = 0; i < _listEnemy.Count; i++)
            {
                int _victim = BattleHelper.TransferValueAmount(_listEnemy[i].Hp, inValue, E_Skill_Amount.Percent);
                _listEnemy[i].UpdateHitPoint(_victim, false, false, true, false);
            }
        }
        void ProcessLittleGameScreamDuck (eLittleGameResult inScore, int inValue)
        {
            // 模擬技能
            baseSkill _buff;
            // The skill is built in code: confusion on every opponent for 2 rounds, with inValue
            // as EffectSuccess. It is applied to the available enemies with no property, and they
            // then play Hit.
            _buff = new baseSkill();
            _buff.SkillTarget = E_Skill_Target.OtherSide;
            _buff.SkillRange = E_Skill_Range.All;
            _buff.EffectID = ManagerData.GameData.GetSkillLoopPrefab(E_SkillKind_Target.Confusion);
            _buff.EffectKindTraget = E_SkillKind_Target.Confusion;
            _buff.EffectSuccess = inValue;
            _buff.EffectRound = 2;
            _buff.EffectKind = E_SkillKind.Reduction;
            _buff.SpawnPositionType = eEffectSpawnPos.Body;

            List<FighterCommander> _listEnemy = BattleHelper.PickAvailableFighter(EnemyFighters);
            BattleHelper.ProcessSkillEffect(_buff, _listEnemy, E_Property.None);

            EnemyPlayAnimationRecovery(E_Anim.Hit);
        }
        IEnumerator ProcessLittleGameRoller (eLittleGameResult inScore, int inValue)
        {
            // After 2 scaled seconds, the minigame result picks a property, and a condition skill
            // for that property is applied to every available player.
            yield return new WaitForSeconds(2f / BattleHelper.GetNowSpeed);
            // 取得屬性
            E_Property _newPro = BattleHelper.TransferProperty(inScore);
            // 技能施展
            baseSkill _propSkill;
            _propSkill = new baseSkill();
            _propSkill.SkillTarget = E_Skill_Target.OurSide;
            _propSkill.SkillRange = E_Skill_Range.All;
            _propSkill.SkillKind = E_SkillKind.Condition;
            _propSkill.SkillKindTraget = BattleHelper.TransferSkillProperty(_newPro);
            _propSkill.EffectID = ManagerData.GameData.GetSkillLoopPrefab(_propSkill.SkillKindTraget);
            _propSkill.SpawnPositionType = eEffectSpawnPos.Body;

            List<FighterCommander> _list = BattleHelper.PickAvailableFighter(PlayerFighters);
            BattleHelper.ProcessSkillEffect(_propSkill, _list, E_Property.None);
        }
        IEnumerator ProcessLittleGameChick(eLittleGameResult inScore, int inValue)
        {
            // After 1.5 scaled seconds, every available player is healed by inValue percent,
            // through a skill built in code with TotalHP as its kind target.
            yield return new WaitForSeconds(1.5f / BattleHelper.GetNowSpeed);
            // 技能施展
            baseSkill _healSkill;
            _healSkill = new baseSkill();
            _healSkill.SkillTarget = E_Skill_Target.OurSide;
            _healSkill.SkillRange = E_Skill_Range.All;
            _healSkill.SkillKind = E_SkillKind.Promotion;
            _healSkill.SkillKindTraget = E_SkillKind_Target.TotalHP;
            _healSkill.EffectID = ManagerData.GameData.GetSkillLoopPrefab(E_SkillKind_Target.HP);
            _healSkill.SpawnPositionType = eEffectSpawnPos.None;
            _healSkill.SkillValue = inValue;
            _healSkill.SkillValueAmount = E_Skill_Amount.Percent;

            List<FighterCommander> _list = BattleHelper.PickAvailableFighter(PlayerFighters);
            BattleHelper.ProcessSkillEffect(_healSkill, _list, E_Property.None);
        }
        /// <summary>
        /// Every call increases UseSkillCount, while the lists keep each ID once. Using skill 5
        /// three times on the boss gives UseSkillCount 3 and a single 5 in each list.
        /// </summary>
        public void AddUseSkillList(int inID, bool bBoss)
        {
            AddSkillEverUse(inID);
            if (bBoss)
            {
                AddSkillToBossEverUse(inID);
            }
            ++UseSkillCount;
        }
        public void AddSkillEverUse(int inID)
        {
            if (!IsSkillEverUse(inID))
            {
                UseSkillList.Add(inID);
            }
        }
        public bool IsSkillEverUse(int inID)
        {
            // A linear scan of UseSkillList; the other three Is...EverUse checks below work the
            // same way on their own lists.
            bool _result = false;
            if (UseSkillList.Exists(x => x == inID))
            {
                _result = true;
            }
            return _result;
        }
        public void AddSkillToBossEverUse(int inID)
        {
            if (!IsSkillToBossEverUse(inID))
            {
                UseSkillToBossList.Add(inID);
            }
        }
        public bool IsSkillToBossEverUse(int inID)
        {
            bool _result = false;
            if (UseSkillToBossList.Exists(x => x == inID))
            {
                _result = true;
            }
            return _result;
        }
        /// <summary>
        /// Follows the same rule as AddUseSkillList: UseItemCount counts every use, and the item
        /// lists hold each ID once.
        /// </summary>
        public void AddUseItemList(int inID, bool bBoss)
        {
            AddItemEverUse(inID);
            if (bBoss)
            {
                AddItemToBossEverUse(inID);
            }
            ++UseItemCount;
        }
        public void AddItemEverUse(int inID)
        {
            if (!IsItemEverUse(inID))
            {
                UseItemList.Add(inID);
            }
        }
        public bool IsItemEverUse(int inID)
        {
            bool _result = false;
            if (UseItemList.Exists(x => x == inID))
            {
                _result = true;
            }
            return _result;
        }
        public void AddItemToBossEverUse(int inID)
        {
            if (!IsItemToBossEverUse(inID))
            {
                UseItemToBossList.Add(inID);
            }
        }
        public bool IsItemToBossEverUse(int inID)
        {
            bool _result = false;
            if (UseItemToBossList.Exists(x => x == inID))
            {
                _result = true;
            }
            return _result;
        }

        // 場景物件相關
        public void SetSceneObjectActive(bool bActive)
        {
            // Does nothing until the scenery callback has found a foreground child.
            if (ForegroundTrans == null)
                return;
            ForegroundTrans.gameObject.SetActive(bActive);
        }


        // ======= 掉落物件 ========

        private void InitDropItem()
        {
            // Starts the drop count at 0. LoadBattleCache runs after this in Start and restores
            // the cached drop count when resuming.
            TotalGiftCount = ManagerTempInfo.Temp.NewBattleCache.RewardCount;
            CurDropGift = 0;
        }

        // 演出掉落物件(多動畫)
        public void PerformDropItem(FighterCommander inFighter)
        {
            // Only enemy fighters drop gifts, and nothing drops once TotalGiftCount is reached.
            // Before the last two waves, a FakeDropRate roll drops one gift but always holds the
            // last one back. Clearing the second-to-last wave drops everything except the last
            // gift. On the final wave each kill rolls for one gift until all enemies are dead, and
            // then every remaining gift drops. With 5 gifts and 2 shown, clearing wave Total-2
            // drops 5 − 1 − 2 = 2, and clearing the final wave drops the last 1.
            if (inFighter == null || inFighter.IsPlayer)
                return;

            // 撿寶完畢，沈沒撿到！
            if (CurDropGift >= TotalGiftCount)
                return;

            if (IsFinalWave())
            {
                if (BattleHelper.CheckFighterAllDead(EnemyFighters))
                {
                    // 敵方全滅，重新檢查無有取得的物件並全部吐出
                    int spitAmount = TotalGiftCount - CurDropGift;
                    if (spitAmount > 0)
                    {
                        ProcessDropItem(inFighter, CurDropGift, spitAmount);
                        CurDropGift += spitAmount;
                    }
                }
                else
                {
                    if (!BattleHelper.RandomRange100(FakeDropRate))
                        return;
                    ProcessDropItem(inFighter, CurDropGift, 1);
                    CurDropGift += 1;
                }
            }
            else if (IsBeforeFinalWave() && BattleHelper.CheckFighterAllDead(EnemyFighters))
            {
                int spitAmount = TotalGiftCount - 1 - CurDropGift;
                if (spitAmount > 0)
                {
                    ProcessDropItem(inFighter, CurDropGift, spitAmount);
                    CurDropGift += spitAmount;
                }
            }
            else
            {
                // 機率處理
                if (!BattleHelper.RandomRange100(FakeDropRate))
                    return;

                // 掉落的數量判斷(扣掉最終結算獎勵)
                if (TotalGiftCount - 1 <= CurDropGift)
                    return;

                ProcessDropItem(inFighter, CurDropGift, 1);
                CurDropGift += 1;
            }
        }
        /// <summary>
        /// Shows inCount gifts starting at cache index inIdx and stops at the end of the DropGift
        /// list. A gift whose kind is not item, material or coin makes no object, yet the caller
        /// still counts it in CurDropGift. Each gift lands one more unit along x than the last
        /// (subtracting -1 adds 1). Its world point is turned into screen space by the main camera
        /// and back into world space by the UI canvas camera.
        /// </summary>
        private void ProcessDropItem(FighterCommander inFighter, int inIdx, int inCount)
        {
            float _spitOffset = 0f;
            float _decreasement = -1f;
            float _waitTime = 0.7f;
            List<baseGift> _giftList = ManagerTempInfo.Temp.NewBattleCache.DropGift;
            for (int i = inIdx; i < inIdx + inCount; i++)
            {
                if (i >= _giftList.Count)
                    break;

                // 取得掉落物件prefab
                GameObject _object = null;
                baseGift _data = _giftList[i];
                switch(_data.GiftKind)
                {
                    default:
                        break;
                    case E_OwnerKind.Item:
                        _object = ObjectPoolManager.CreatePooled(GiftItemObject, Vector3.zero, Quaternion.identity);
                        break;
                    case E_OwnerKind.Material:
                        _object = ObjectPoolManager.CreatePooled(GiftMaterialObject, Vector3.zero, Quaternion.identity);
                        break;
                    case E_OwnerKind.Coin:
                        _object = ObjectPoolManager.CreatePooled(GiftCoinObject, Vector3.zero, Quaternion.identity);
                        break;
                }

                if (_object == null)
                    continue;
                
                Transform _tran = _object.transform;
                Vector3 _point = inFighter.GetTransform().position;
                _point.x += _spitOffset;
                _point.z += 0.01f;
                _spitOffset -= _decreasement;
                _tran.SetParent(GiftMoveToTran, false);
                var srcPos = Camera.main.WorldToScreenPoint(_point);
                var destPos = UGui.CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(srcPos);
                // 開始演出
                VFXDropGift _vfx = _object.GetComponent<VFXDropGift>();
                if (_vfx != null)
                {
                    _vfx.Play(destPos, GiftMoveToTran, WaitDropTime, _waitTime, 
                        () => 
                        {
                            // Reads CurDropGift when each animation finishes, and by then it
                            // already includes the whole batch that PerformDropItem added.
                            MyViewSystem.SetDripGiftCount(CurDropGift);
                        }
                        );
                }
                _waitTime += WaitDropInterlude;
            }
        }

        public bool IsStandaloneMode()
        {
            if(MyStandalone != null && MyStandalone.IsStandaloneMode())
            {
                return true;
            }
            return false;
        }

        // 戰役BGM
        public void PlayBGM()
        {
            // The level's BGM is used when it is set. Otherwise the current wave's IsTalk picks
            // boss or normal music. Start calls this after LoadBattleCache, so a resumed boss wave
            // gets boss music.
            string _musicName = (string.IsNullOrEmpty(MyLevelInfo.BGM)) ?
                (BattleInfo.WaveList[BattleInfo.CurWave].IsTalk ? InfoSP.MusicBossBattle : InfoSP.MusicNormalBattle) : MyLevelInfo.BGM;

            AudioSingleton.Instance.PlayBGM(_musicName, false, true, 2f);
        }

        public void SetGameMode (eBattleType inType)
        {
            // Only the first call has any effect; once a battle state exists, later calls return
            // and BattleType stays unchanged. PVE, Raid and any other type get PveBattleState,
            // only PVP gets PvpBattleState, and the component is added to this GameObject.
            if (MyBattleState != null)
                return;

            BattleType = inType;
            switch (inType)
            {
                default:
                case eBattleType.PVE:
                case eBattleType.Raid:
                    MyBattleState = this.gameObject.AddComponent<PveBattleState>();
                    break;
                case eBattleType.PVP:
                    MyBattleState = this.gameObject.AddComponent<PvpBattleState>();
                    break;
            }
        }

        // Jar Quit Check
        public bool IsGameEnding()
        {
            // Valid only after Start has called SetGameMode, because MyBattleState is unset before
            // that.
            return MyBattleState.CheckGame();
        }
        #endregion

        #region - PVP -
        /// <summary>
        /// Applies to every enemy slot, whether filled this wave or not.
        /// </summary>
        public void SetEnemyVisable(bool bActive)
        {
            for (int i = 0; i < EnemyFighters.Count; i++)
            {
                EnemyFighters[i].SetRendererVisable(bActive);
            }
        }
        #endregion - PVP -

        #region - Fighter -
        /// <summary>
        /// Returns null when the character is null, when Instantiate gives nothing, or when the
        /// clone has no FighterCommander. Otherwise the fighter gets its flags, character and
        /// equipment, the shared lists, PlayerScale and no AI, is appended to PlayerFighters, and
        /// is parented under PlayerGroupTrans when one is set. MayIdiot is on in every mode except
        /// PVP.
        /// </summary>
        private FighterCommander AddPlayerFighter(unitCharacter inChar, unitEquip inEquip, bool bLeader, bool bFriend)
        {
            FighterCommander _controller = null;

            if (inChar == null)
            {
                return _controller;
            }
            FighterCommander _obj = Instantiate(PlayerPrefab);
            if (_obj == null)
            {
                return _controller;
            }
            _controller = _obj.GetComponent<FighterCommander>();
            if (_controller == null)
            {
                return _controller;
            }

            _controller.IsTeamLeader = bLeader;
            _controller.IsFriend = bFriend;

            _controller.SetInfo(inChar, inEquip);
            _controller.TeamList = PlayerFighters;
            _controller.EnemyList = EnemyFighters;
            _controller.SetScale(PlayerScale);
            _controller.SetAI(null);
            // Kill the visual effect directly
            _controller.MayIdiot = (BattleType == eBattleType.PVP) ? false : true;
            // Add controller reference
            PlayerFighters.Add(_controller);
            // 放至group下
            if (PlayerGroupTrans != null)
            {
                _controller.GetTransform().SetParent(PlayerGroupTrans);
            }
            return _controller;
        }
        /// <summary>
        /// Enemy slots are created without a character. InitEnemyData gives them a character,
        /// equipment, AI and scale for each wave, or marks them invalid.
        /// </summary>
        private FighterCommander AddEnemyFighter()
        {
            FighterCommander _controller = null;

            FighterCommander _obj = Instantiate(EnemyPrefab);
            if (_obj == null)
            {
                return _controller;
            }
            _controller = _obj.GetComponent<FighterCommander>();
            if (_controller == null)
            {
                return _controller;
            }
            // Add controller reference
            EnemyFighters.Add(_controller);
            // 放至group下
            if (EnemyGroupTrans != null)
            {
                _controller.GetTransform().SetParent(EnemyGroupTrans);
            }

            return _controller;
        }
        #endregion
    }
}
