/*
 * Sets up a map scene's events and restores the state saved before a battle. Start calls SetInfo,
 * which copies the pending talks, reward event, battle NPC name and camera and character
 * transforms out of the temp battle cache and then clears it. The Init coroutine then waits for
 * the scenery bundle, builds the event group prefab, scatters explore points and decides for each
 * EventObj which event ID is current and whether it is shown. After that it runs one follow-up:
 * end talk, battle-failed talk, reward event, book animation or street-name board. The busy flag
 * and each child's _processingAction together form what CheckHasEventObjectActioning reports.
 * Prerequisite checks use a three-way code: -1 fails, 0 means no condition, 1 means met.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using ZalviMex;
using UGui;

//系統管理
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Resource path that AddExplore loads once for each explore point it places.
    /// </summary>
    public const string ExplorePath = "event/ExpoleEventObject";
    //**********
    //  Events
    //**********
    [HideInInspector]
    private int _endTalk = 0;
    /// <summary>
    /// _endTalk, _endRewardEvent and _endfailedTalk hold conversation or event IDs copied from the
    /// battle cache, where zero means nothing is pending. Init checks them in that order and starts
    /// only the first non-zero one, though _StartEndTalk can chain into the reward event.
    /// </summary>
    [HideInInspector]
    private int _endRewardEvent = 0;
    [HideInInspector]
    private int _endfailedTalk = 0;
    [HideInInspector]
    private int _lastevent = 0;
    /// <summary>
    /// Holds only the digits of the cached scenery name. It is the key for map data, the scenery
    /// bundle, lottery counts and the "Event_" prefab name.
    /// </summary>
    [HideInInspector]
    public string _SceneryName = string.Empty;
    [HideInInspector]
    private string _EventGroupName = string.Empty;

    /// <summary>
    /// Both characters are found by GameObject name in SetInfo. The Choko one is looked up only
    /// while the field is still unassigned.
    /// </summary>
    private EventCharacter _EventCharacter = null;
    private EventCharacter _EventCharacterChoko = null;
    /// <summary>
    /// Starts empty, so every loop over the children does nothing until InitEventGroup fills it.
    /// </summary>
    private EventObj[] _eventChildren = new EventObj[0];
    /// <summary>
    /// Set in InitScenery when the scenery is in the player's lottery scene list. It gates the
    /// lottery pick in InitEventGroup.
    /// </summary>
    private bool _hasLottery = false;
    public EventObj _LotteryObj = null;
    /// <summary>
    /// CheckPrerequisites keeps any object in this list hidden while its current event is a lottery
    /// event.
    /// </summary>
    public List<EventObj> LotteryEventObjList = new List<EventObj>();

    /// <summary>
    /// While true, UpdateEventObjs skips CheckPrerequisites for every child.
    /// </summary>
    [HideInInspector]
    private bool _isEditor = false;

    /// <summary>
    /// Scale restored onto the battle NPC. It is zero unless SetInfo found a saved battle object
    /// name.
    /// </summary>
    private Vector3 _localscale = Vector3.zero;
    private string _tempeventnpcname = string.Empty;
    /// <summary>
    /// The child whose name matches the saved battle object name. Failed talks anchor to it and
    /// reward events run through it.
    /// </summary>
    private EventObj _BattleEventNpc = null;

    /// <summary>
    /// Parent for explore points. It must be instantiated before AddExplore runs, which
    /// InitEventGroup guarantees.
    /// </summary>
    private GameObject EventGroup = null;

    /// <summary>
    /// Copied unconditionally from the battle cache. Init needs it, together with a book check,
    /// before playing the card animation.
    /// </summary>
    private bool BattleOver = false;

    public int ExpoleEventCount = 0;
    /// <summary>
    /// Explore points still owed on this map: the max lottery count minus the current one.
    /// </summary>
    public int ExpoleEventTotalCount = 0;

    /// <summary>
    /// Set by DoExecFailTalk. FinishTalk clears its _processingAction flag.
    /// </summary>
    private EventObj _CancelEventNpc = null;
    /// <summary>
    /// Set while a talk or reward runs. CheckHasEventObjectActioning reports true while it is set,
    /// even when no child is processing.
    /// </summary>
    public bool _bEventManagerIsBusy = false;

    //隨機散開探索點最小值與最大值
    private float RandomMinX = -35;
    /// <summary>
    /// Outdoor scatter box in world units, x from -35 to 35 and y from 2 to 7. It receives whatever
    /// explore points indoor placement did not use.
    /// </summary>
    private float RandomMaxX = 35;
    private float RandomMinY = 2;
    private float RandomMaxY = 7;

    //室內散開探索點最小值與最大值
    private int IndoorNoExploreRate = 20;
    /// <summary>
    /// IndoorNoExploreRate and IndoorDoubleRate go to BattleHelper.RandomRange100. A true result
    /// skips an indoor teleport or doubles its point count. The indoor offsets widen each
    /// teleport's camera range.
    /// </summary>
    private int IndoorDoubleRate = 30;
    private float IndoorRndMinX = -11;
    private float IndoorRndMaxX = 11;
    private float IndoorRndMinY = -1;
    private float IndoorRndMaxY = 5;

    //取得管理器
    public static EventManager Manager = null;
    //初始化
    public bool Initialize { get; protected set; }

    /// <summary>
    /// Publishes this instance through the static Manager so other components can reach it. It also
    /// resets the restored NPC scale.
    /// </summary>
    void Awake()
    {
        Manager = this;
        _localscale = Vector3.zero;
    }

    /// <summary>
    /// Must run before anything that uses _SceneryName, and it consumes the battle and event
    /// caches. Every value it needs is read out before the caches are cleared.
    /// </summary>
    void SetInfo()
    {
        _EventCharacter = GameObject.Find("EventCharacter").GetComponent<EventCharacter>();
        // Strips every non-digit character, so a name such as "Map20001" becomes "20001".
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^0-9]");
        string name = regex.Replace(ManagerTempInfo.Temp.EventCache.SceneryName, string.Empty); //只取數字
        _SceneryName = name;
        Debug.Log("EventManager-SetInfo _SceneryName:" + _SceneryName);
        // A name with no digits falls back to the server default map.
        if (string.IsNullOrEmpty(_SceneryName))
        {
            _SceneryName = ManagerSave.Player.ServerDefaultMap;
            Debug.Log("EventManager-SetInfo _SceneryName is Empty!!!!!!! Set to Server DefaultMap" + _SceneryName);
        }

        if (_EventCharacterChoko == null)
        {
            _EventCharacterChoko = GameObject.Find("EventCharacterChoko").GetComponent<EventCharacter>();
        }

        // Vector3.zero marks "not saved", so a camera, scale or position that sits exactly at the
        // origin is not restored.
        if (!ManagerTempInfo.Temp.NewBattleCache.CamPos().Equals(Vector3.zero))
        {
            Camera.main.transform.position = ManagerTempInfo.Temp.NewBattleCache.CamPos();
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.CharScale().Equals(Vector3.zero))
        {
            Vector3 tempScale = ManagerTempInfo.Temp.NewBattleCache.CharScale();
            _EventCharacter._tranScale = new Vector3(tempScale.x, tempScale.y, tempScale.z);
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.CharPos().Equals(Vector3.zero))
        {
            Vector3 LastCharacterPos = ManagerTempInfo.Temp.NewBattleCache.CharPos();
            _EventCharacter.transform.position = new Vector3(LastCharacterPos.x, LastCharacterPos.y, LastCharacterPos.z);
        }
        // Zero marks "no ID" here as well, so a stored zero leaves the field at its default of
        // zero.
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndTalk.Equals(0))
        {
            _endTalk = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndTalk;
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk.Equals(0))
        {
            _endfailedTalk = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk;
        }
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.EndRewardEvent.Equals(0))
        {
            _endRewardEvent = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndRewardEvent;
        }

        // The NPC scale is read only when a battle object name was saved. Otherwise _localscale
        // stays zero and InitEventGroup scales nothing.
        if (!ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName.Equals(string.Empty))
        {
            _tempeventnpcname = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName;
            _localscale = ManagerTempInfo.Temp.NewBattleCache.NPCScale();
        }

        BattleOver = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleOver;

        if (ManagerTempInfo.Temp.NewBattleCache.EventID != 0)
        {
            _lastevent = ManagerTempInfo.Temp.NewBattleCache.EventID;
        }

        // Wipes the battle cache after all reads, so a later SetInfo finds no pending talks. The
        // values now live only in this manager's fields.
        ManagerTempInfo.Temp.NewBattleCache.Init();
        ManagerTempInfo.Temp.NewBattleCache.Clear();

        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
        }

        //For charaCutIn
        if (_EventCharacterChoko && _SceneryName.Equals("20001"))
            UGui.UIHelper.SetActive(_EventCharacterChoko, false);
    }

    //戰鬥失敗或是逃跑
    public void DoExecFailTalk()
    {
        // Finds the child named by the cached battle object, marks it as processing and plays the
        // cached failed-talk conversation anchored to it. FinishTalk releases it. The caches are
        // cleared whether or not a match is found.
        string strName = ManagerTempInfo.Temp.NewBattleCache.LocalData.BattleEventObjName;

        // No break, so when several children share the name the last one wins. If none matches,
        // _CancelEventNpc keeps whatever it already held.
        foreach (EventObj child in _eventChildren)
        {
            if (child.name.Equals(strName))
            {
                _CancelEventNpc = child;
            }
        }

        if (_CancelEventNpc != null)
        {
            _CancelEventNpc._processingAction = true;
            int eft_id = ManagerTempInfo.Temp.NewBattleCache.LocalData.EndFailedTalk;

            var conversation = ManagerData.GameData.GetConversation(eft_id);

            var talkPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel");
            if (talkPanel != null)
            {
                talkPanel.Play(conversation, FinishTalk, _CancelEventNpc.transform, _CancelEventNpc.CharacterId);
            }
        }

        ManagerTempInfo.Temp.NewBattleCache.Init();
        ManagerTempInfo.Temp.NewBattleCache.Clear();

        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
        }
    }

    // Use this for initialization
    void Start()
    {
        // SetInfo has to come first because the group name below is built from _SceneryName.
        SetInfo();
        // For example, "20001" becomes "Event_20001", which InitEventGroup loads from Resources at
        // "event/Event_20001".
        _EventGroupName = string.Format("{0}{1}", "Event_", _SceneryName);
        Debug.Log("EventManager-Start _EventGroupName:" + _EventGroupName);

        // Init runs as a coroutine, so the screen log and BGM below start before the scenery has
        // finished loading.
        StartCoroutine(Init());

        // 偵測畫面為地圖專用
        Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogScreen();

        // A map with no BGM entry plays the default event music. Both calls pass the same flags
        // and a 2-second value.
        string strBGM = ManagerData.GameData.GetBgmFromMap(_SceneryName);

        if (string.IsNullOrEmpty(strBGM))
        {
            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(ZalviMex.InfoSP.MusicEvent, true, true, 2f);
        }
        else
        {
            Singleton<Obrivel.AudioSingleton>.Instance.PlayBGM(strBGM, true, true, 2f);
        }
    }

    /// <summary>
    /// Keeps a fixed order: scenery bundle, event group, a one-second wait, the transition, then
    /// exactly one follow-up branch.
    /// </summary>
    IEnumerator Init()
    {
        //Scenery & Walkable & Explore
        yield return StartCoroutine(InitScenery());

        InitEventGroup(); //EventObj

        yield return new WaitForSeconds(1);

        // Shows the loading panel with the enter-scene parameters and plays the scene-change
        // sound.
        PlayTransition(false);

        Debug.Log("Event Manager Init _endTalk: " + _endTalk + " , _endfailedTalk " + _endfailedTalk);

        // Priority order is end talk, failed talk, reward event, book animation, then street name.
        // Only the first matching branch runs.
        if (!_endTalk.Equals(0))
        {
            yield return new WaitForEndOfFrame();
            _StartEndTalk();
        }
        else if (!_endfailedTalk.Equals(0))
        {
            yield return new WaitForSeconds(.5f);
            _StartBattleFailedTalk();
        }
        else if (!_endRewardEvent.Equals(0))
        {
            // Shows the event panel before the reward runs, then hides the block panel straight
            // after starting it.
            yield return new WaitForEndOfFrame();
            ShowEventPanel();
            _EndRewardEvent();
            UGui.CanvasControl.Instance.HidePanel<UGui.BlockPanel>();
        }else if(BattleOver && Util.EventHelper.CheckAndSaveBookOpen(_lastevent)){ //播放取得卡片演出
            yield return new WaitForSeconds(1.2f);
            Util.EventHelper.ShowBookAnimation(_lastevent, ()=>{
                _bEventManagerIsBusy = false;
                ResetEventObjectActioning();
                Util.FrameworkManager.Instance.SendMessage("EventEntryFinished");
                UGui.CanvasControl.Instance.HidePanel<UGui.BlockPanel>();
                ShowEventPanel();
            });
        }
        else
        {
            // Default path when nothing is pending after a battle.
            yield return new WaitForSeconds(.5f);
            _StartDisplayStreetName();
        }
    }

    /// <summary>
    /// Polls a flag that the bundle callback clears, yielding one frame at a time. It waits one
    /// more frame after the load so the reassigned shaders are in place before InitEventGroup.
    /// </summary>
    IEnumerator InitScenery()
    {
        _hasLottery = ManagerSave.Player.EventLotteryScenes.Contains(_SceneryName);

        bool bWait = true;
        ManagerBundle.GameBundle.InstantiatePrefabAsync(E_BundleKind.ScenePhotograph, _SceneryName, (callback) =>
        {
            bWait = false;
            ManagerBundle.ReAssignShader(callback);
        });

        while (bWait)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Initialize is true only while this method runs. Explore points are added before
    /// GetComponentsInChildren, so any EventObj they carry is part of _eventChildren.
    /// </summary>
    void InitEventGroup()
    {
        Initialize = true;
        EventGroup = Instantiate(Resources.Load<GameObject>("event/" + _EventGroupName));
        InitExpoleEventObjs();
        _eventChildren = EventGroup.transform.GetComponentsInChildren<EventObj>();

        // Candidates are children whose first event ID is the string "700001". The integer
        // Random.Range excludes its upper bound, so each candidate is equally likely.
        if (_hasLottery)
        {
            List<EventObj> indexes = new List<EventObj>();

            foreach (EventObj child in _eventChildren)
            {
                if (child.EventIDs.Count == 0)
                {
                    continue;
                }
                if (child.EventIDs[0].Equals("700001")) //懸賞專用ID
                {
                    indexes.Add(child);
                }
            }

            int rnd = UnityEngine.Random.Range(0, indexes.Count);
            _LotteryObj = indexes[rnd];
        }

        // Restores the scale saved before battle and remembers that child as the battle NPC. With
        // duplicate names, the last match becomes the NPC.
        if (!_tempeventnpcname.Equals(string.Empty))
        {
            foreach (EventObj child in _eventChildren)
            {
                if (child.name.Equals(_tempeventnpcname))
                {
                    child.transform.localScale = _localscale;
                    _BattleEventNpc = child;
                }
            }
        }

        // Decides visibility for every child before the teleport cache loads.
        UpdateEventObjs();
        Singleton<TeleportSingleton>.Instance.LoadLocalCache();
        Initialize = false;
    }

    //Add Explore Object
    public void InitExpoleEventObjs()
    {
        // Example: max 5 and current 1 gives a total of 4. The first indoor teleport may take 2
        // (doubled, since 4 ≥ 3), leaving 2. The next takes 1, because 2 < 3, leaving 1. The loop
        // then stops at total ≤ 1, and the last point goes outdoors.
        ExpoleEventTotalCount = ManagerSave.Player.GetMaxEventLotteryCount(_SceneryName) - ManagerSave.Player.GetCurrentEventLotteryCount(_SceneryName);
        int total = ExpoleEventTotalCount;
        List<EventTeleport> IndoorTeleport = Singleton<TeleportSingleton>.Instance.GetIndoorTeleport();
        for (int i = 0; i < IndoorTeleport.Count; i++)
        {
            // Stops indoor placement once one or fewer points remain, so that remainder always
            // goes to the outdoor box below.
            if (total <= 1) break;

            if (BattleHelper.RandomRange100(IndoorNoExploreRate))
                continue;

            int addCount = 1;
            if (total >= 3 && BattleHelper.RandomRange100(IndoorDoubleRate))
            {
                addCount = 2;
            }
            EventTeleport ent = IndoorTeleport[i];
            Transform trans = ent.TeleportTraget.transform;
            // The box spans from the target's x plus CameraRange.x minus 11 to the target's x plus
            // CameraRange.y plus 11, and from 1 below to 5 above the target's y.
            float minX = trans.position.x + ent.CameraRange.x + IndoorRndMinX;
            float maxX = trans.position.x + ent.CameraRange.y + IndoorRndMaxX;
            float minY = trans.position.y + IndoorRndMinY;
            float maxY = trans.position.y + IndoorRndMaxY;
            AddRandomExplore(addCount, minX, minY, maxX, maxY);
            total -= addCount;
        }

        // Receives the remaining total. If that is zero or less, the loop in AddRandomExplore
        // places nothing.
        AddRandomExplore(total, RandomMinX, RandomMinY, RandomMaxX, RandomMaxY);
    }

    /// <summary>
    /// Splits the x span into inCount equal strips and puts one point in each, so the points spread
    /// from left to right. Example: -35 to 35 with a count of 2 gives a strip width of 35, one
    /// point in [-35, 0) and one in [0, 35). y is uniform over the whole range.
    /// </summary>
    void AddRandomExplore(int inCount, float inMinX, float inMinY, float inMaxX, float inMaxY)
    {
        for (int i = 0; i < inCount; i++)
        {
            float dis = Mathf.Abs(inMinX - inMaxX) / inCount;
            float x = UnityEngine.Random.Range(inMinX + dis * i, inMinX + dis * (i + 1));
            float y = UnityEngine.Random.Range(inMinY, inMaxY);
            AddExplore(new Vector2(x, y));
        }
    }

    /// <summary>
    /// Parents the loaded object under EventGroup without keeping its world position, then sets the
    /// world x and y while keeping its z. A null load places nothing.
    /// </summary>
    void AddExplore(Vector2 inPos)
    {
        GameObject resource = Util.ResourceHelper.Load<GameObject>(ExplorePath);
        if (resource != null)
        {
            resource.transform.SetParent(EventGroup.transform, false);
            resource.transform.position = new Vector3(inPos.x, inPos.y, resource.transform.position.z);
        }
    }

    /// <summary>
    /// Re-evaluates every child. It is public so visibility can be refreshed after flags change.
    /// </summary>
    public void UpdateEventObjs()
    {
        for (int i = 0; i < _eventChildren.Length; i++)
        {
            EventObj obj = _eventChildren[i];
            if (!_isEditor)
            {
                CheckPrerequisites(obj);
            }
        }
    }

    /// <summary>
    /// Scans EventIDs in order to pick CurEventIndex, then sets the object active only if both
    /// prerequisites of the chosen event pass. A lottery or permanent event, or a conversation on a
    /// single-ID object, is taken at once and ends the scan. Other kinds keep overwriting the
    /// choice, so the last qualifying ID wins.
    /// </summary>
    public void CheckPrerequisites(EventObj _obj)
    {
        // 沒有 Event，不可啟用 EventObj
        if (_obj.EventIDs.Count <= 0)
        {
            return;
        }

        // This fetch is overwritten by the loop, which always runs at least once here.
        var eventObjData = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[0]));

        int preMeetIndex = -1;
        int BetweenIndex = -1;
        int tmpEventIDsCount = _obj.EventIDs.Count;
        bool bEvent = false;
        for (int i = 0; i < tmpEventIDsCount; i++)
        {
            eventObjData = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[i]));
            // A zero ID means the event lookup found nothing, so that entry is skipped like a
            // disabled one.
            if (eventObjData.ID == 0 || !eventObjData.Enable)
                continue;

            if (eventObjData.Kind == E_EventKind.EventLottery)
            {
                bEvent = true;
                _obj.CurEventIndex = i;
                break;
            }

            //檢查先決條件
            if (eventObjData.Kind == E_EventKind.Conversation)
            {
                // For multi-ID objects, preMeetIndex records a conversation with no conditions at
                // all (both 0). BetweenIndex records one where each condition is 0 or 1, with at
                // least one met. Later IDs overwrite earlier ones.
                if (_obj.EventIDs.Count > 1) //對話會有兩種結果
                {
                    if (CheckPrerequisitesCondition(eventObjData, 0).Equals(0) && CheckPrerequisitesCondition(eventObjData, 1).Equals(0))
                    {//兩個條件都是NULL
                        preMeetIndex = i;
                    }
                    else if (CheckPrerequisitesCondition(eventObjData, 0).Equals(1) || CheckPrerequisitesCondition(eventObjData, 0).Equals(0))
                    {
                        if (CheckPrerequisitesCondition(eventObjData, 1).Equals(1) || CheckPrerequisitesCondition(eventObjData, 1).Equals(0))
                        {
                            BetweenIndex = i;
                        }
                        else
                        {
                            //不符合任何條件
                        }
                    }
                }
                else
                {
                    bEvent = true;
                    _obj.CurEventIndex = i;
                    break;
                }
                continue;
            }
            else
            {
                // Non-conversation events fail outright when either condition returns -1.
                if (CheckPrerequisitesCondition(eventObjData, 0).Equals(-1) || CheckPrerequisitesCondition(eventObjData, 1).Equals(-1))
                {
                    continue;
                }
                // Battle and Activity events stay available after their event flag is recorded.
                // Every other kind is skipped once ChcekEvent reports it done.
                if (eventObjData.Kind != E_EventKind.Battle && // 戰鬥判斷比較特別，有 Flag 會再戰而沒有會被 Dell
                    eventObjData.Kind != E_EventKind.Activity && // 活動
                    ManagerSave.Flags.ChcekEvent(eventObjData.ID)) //任務是否已經做過
                {
                    continue;
                }
                if (eventObjData.Timing == E_EventTiming.IsPermanent)
                {
                    //永久都開啟
                    bEvent = true;
                    _obj.CurEventIndex = i;
                    break;
                }
                if (HasFlag(E_PrerequisitesKind.Event, eventObjData.ID))
                {
                    //這個事件已經完成過
                    continue;
                }
                if (IsMissiondone(eventObjData.MarkFinishedMissionID))
                {
                    continue;
                }
                bEvent = true;
                _obj.CurEventIndex = i;
            }
        }
        // Precedence is a directly chosen event first, then BetweenIndex, then preMeetIndex. If
        // none applies, eventObjData stays the last ID fetched and CurEventIndex is left
        // unchanged.
        if (bEvent)
        {
            eventObjData = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
        }
        else if (BetweenIndex != -1)
        {
            _obj.CurEventIndex = BetweenIndex;
            eventObjData = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
        }
        else if (preMeetIndex != -1)
        {
            _obj.CurEventIndex = preMeetIndex;
            eventObjData = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
        }
        bool condition1 = false;
        bool condition2 = false;

        bool isLottery = eventObjData.Kind == E_EventKind.EventLottery;

        // A lottery event is shown unless this object is in LotteryEventObjList.
        if (isLottery)
        {
            condition1 = true;
            condition2 = true;
            EventObj lottery_event = LotteryEventObjList.Find((EventObj x) => x == _obj);
            if (lottery_event)
            {
                condition1 = false;
                condition2 = false;
            }
        }
        else
        {
            // A NotPermanent event hides the object once it is done. For MixMission that means its
            // mission is flagged with step 1; for the others it means an event flag with this ID
            // exists.
            if (eventObjData.Timing == E_EventTiming.NotPermanent)
            {
                bool mixmission = eventObjData.Kind == E_EventKind.MixMission;
                if (mixmission)
                {
                    bool hasflag = HasFlag(E_PrerequisitesKind.Mission, eventObjData.MixMissionID);
                    if (hasflag && CheckMissionFinished(eventObjData.MixMissionID))
                    {
                        _obj.SetActive(false);
                        return;
                    }
                }
                else
                {
                    bool hasMission = HasFlag(E_PrerequisitesKind.Event, eventObjData.ID);
                    if (hasMission)
                    {
                        _obj.SetActive(false);
                        return;
                    }
                }
            }

            condition1 = CheckPrerequisitesCondition(eventObjData, 0) == -1 ? false : true;
            condition2 = CheckPrerequisitesCondition(eventObjData, 1) == -1 ? false : true;
        }
        bool boutside = condition1 && condition2;

        // SetActive(true) is called only when the object is inactive, but SetActive(false) is
        // called every time the conditions fail.
        if (boutside)
        {
            //符合條件
            if (!_obj.gameObject.activeSelf)
            {
                _obj.SetActive(boutside);
            }
        }
        else
        {
            _obj.SetActive(boutside);
        }
    }

    //條件數量
    int CheckPrerequisitesCondition(baseEvent _event, int conditionindex)
    {
        int condition = -1;

        if (!_event.Enable)
        {
            return condition;
        }

        // Fixed culture for ParseExact, so the twelve-digit "yyyyMMddHHmm" strings parse the same
        // on every device.
        CultureInfo culture = new CultureInfo("zh-TW", true);
        //先看有沒有Missionn main or sub 是否有先做過
        switch (_event.PrerequisitesKind[conditionindex])
        {
            case E_PrerequisitesKind.None:
                condition = 0;
                break;
            case E_PrerequisitesKind.Owner:
                if (HasItem(_event.Prerequisites[conditionindex].OwnerKind, _event.Prerequisites[conditionindex].OwnerID, _event.Prerequisites[conditionindex].OwnerValue))
                {
                    //持有物合符合數量
                    condition = 1;
                }
                break;
            case E_PrerequisitesKind.Event:
                if (HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].MissionID))
                {
                    //有完成某Mission           
                    condition = 1;
                }
                break;
            case E_PrerequisitesKind.Achievement:
                //有完成某成就
                int AchievementID = _event.Prerequisites[conditionindex].AchievementID;
                if (ManagerSave.Flags.IsPassAchievement(AchievementID))
                {
                    condition = 1;
                }
                break;
            case E_PrerequisitesKind.DayOfWeek:
                //星期幾開放
                if (_event.Prerequisites[conditionindex].Weeks[(int)ManagerMain.GameMain.ServerDay])
                {
                    condition = 1;
                }
                break;
            case E_PrerequisitesKind.DateTime:
                //檢查時間是否在區間內,EventObj將會連動地圖開啟條件
                DateTime dtstart = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateStart, "yyyyMMddHHmm", culture);
                DateTime dtend = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateEnd, "yyyyMMddHHmm", culture);

                double r1 = (Util.DateTimeHelper.DateTimeNow - dtstart).TotalSeconds;
                double r2 = (Util.DateTimeHelper.DateTimeNow - dtend).TotalSeconds;

                // The start is inclusive and the end exclusive. Both are measured against
                // DateTimeHelper.DateTimeNow, not the device clock.
                if (r1 >= 0 && r2 < 0)
                {
                    condition = 1;
                }
                break;

            //先確認冒頭有沒有完成
            case E_PrerequisitesKind.BetweenChapters:

                // Opens when the From event is flagged or From is 0, and stays open until the To
                // event is flagged.
                bool isOpenChapter = HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].BetweenEventFrom) || _event.Prerequisites[conditionindex].BetweenEventFrom == 0;
                bool isCloseChapter = HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].BetweenEventTo);

                if (isOpenChapter)
                {
                    //結尾沒有完成
                    if (!isCloseChapter)
                    {
                        condition = 1;
                    }
                }
                break;
            case E_PrerequisitesKind.Mission:
                //先確認有沒有已經看過
                if (_event.Prerequisites[conditionindex].FinishedMissionStep == 3) //沒有看過
                {
                    if (!HasFlag(E_PrerequisitesKind.Mission, _event.Prerequisites[conditionindex].FinishedMissionID))
                    {
                        condition = 1;
                    }
                }
                else
                {
                    //在確認是否和提交卡一樣
                    if (HasFlag(E_PrerequisitesKind.Mission, _event.Prerequisites[conditionindex].FinishedMissionID) &&
                        CheckMissionStep(_event.Prerequisites[conditionindex].FinishedMissionID, _event.Prerequisites[conditionindex].FinishedMissionStep))
                    {
                        condition = 1;
                    }
                }
                break;
        }
        return condition;
    }

    /// <summary>
    /// Character needs the level to be at least _value, and Item and Material need a count of at
    /// least _value. Equip checks the ID only. An unlisted kind returns false.
    /// </summary>
    bool HasItem(E_OwnerKind _kind, int _id, int _value)
    {
        bool has = false;
        System.Predicate<unitItem> equalitem = delegate(unitItem x) { return x.DataID.Equals(_id) && x.OwnerCount >= _value; };
        System.Predicate<unitMaterial> equalmaterial = delegate(unitMaterial x) { return x.DataID.Equals(_id) && x.Count >= _value; };
        System.Predicate<unitEquip> equalequip = delegate(unitEquip x) { return x.DataID.Equals(_id); };
        System.Predicate<unitCharacter> equalcharacter = delegate(unitCharacter x) { return x.DataID.Equals(_id) && x.Level >= _value; };
        int index = -1;
        switch (_kind)
        {
            case E_OwnerKind.Character:
                index = ManagerSave.Player.Characters.FindIndex(equalcharacter);
                break;
            case E_OwnerKind.Equip:
                index = ManagerSave.Player.Equips.FindIndex(equalequip);
                break;
            case E_OwnerKind.Item:
                index = ManagerSave.Player.Items.FindIndex(equalitem);
                break;
            case E_OwnerKind.Material:
                index = ManagerSave.Player.Materials.FindIndex(equalmaterial);
                break;
        }
        has = !index.Equals(-1);
        return has;
    }

    /// <summary>
    /// Mission ID 0 is never done. Otherwise the mission must have a flag whose Step is 1.
    /// </summary>
    public bool IsMissiondone(int _id)
    {
        if (_id == 0) return false;

        bool hasmissionflag = HasFlag(E_PrerequisitesKind.Mission, _id);
        if (hasmissionflag && CheckMissionFinished(_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Event and BetweenChapters both search EventFlags. Achievement matches on DataID, and Mission
    /// searches MissionFlags. Any other kind returns false.
    /// </summary>
    public bool HasFlag(E_PrerequisitesKind _kind, int _id)
    {
        bool has = false;
        System.Predicate<EventFlag> equalevent = delegate(EventFlag x) { return x.EventID.Equals(_id); };
        System.Predicate<unitMission> equalkind = delegate(unitMission x) { return x.ID.Equals(_id); };
        System.Predicate<unitAchievement> equalkindac = delegate(unitAchievement x) { return x.DataID.Equals(_id); };
        int index = -1;
        switch (_kind)
        {
            case E_PrerequisitesKind.Event:
                index = ManagerSave.Flags.EventFlags.FindIndex(equalevent);
                break;
            case E_PrerequisitesKind.Achievement:
                index = ManagerSave.Flags.AchievementFlags.FindIndex(equalkindac);
                break;
            case E_PrerequisitesKind.BetweenChapters:
                index = ManagerSave.Flags.EventFlags.FindIndex(equalevent);
                break;
            case E_PrerequisitesKind.Mission:
                index = ManagerSave.Flags.MissionFlags.FindIndex(equalkind);
                break;
        }
        has = !index.Equals(-1);
        return has;
    }

    /// <summary>
    /// Looks only at the first flag with this ID. It counts as finished when that flag's Step is 1.
    /// </summary>
    public bool CheckMissionFinished(int _missionid)
    {
        int index = -1;
        index = ManagerSave.Flags.MissionFlags.FindIndex(delegate(unitMission x) { return x.ID.Equals(_missionid); });

        if (!index.Equals(-1))
        {
            unitMission mf = ManagerSave.Flags.MissionFlags[index];
            if (mf.Step == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same lookup as CheckMissionFinished, but compares Step with the requested step.
    /// </summary>
    public bool CheckMissionStep(int _missionid, int _step)
    {
        int index = -1;
        index = ManagerSave.Flags.MissionFlags.FindIndex(delegate(unitMission x) { return x.ID.Equals(_missionid); });

        if (!index.Equals(-1))
        {
            unitMission mf = ManagerSave.Flags.MissionFlags[index];
            if (mf.Step == _step)
            {
                return true;
            }
        }
        return false;
    }

    //結束對話，並檢查是否有獎勵事件要執行
    void _StartEndTalk()
    {
        // With no end talk it only runs any pending reward. Otherwise it plays the talk, then
        // hands off to the reward event if one is pending, or to FinishTalk if not.
        ShowEventPanel();

        if (_endTalk == 0)
        {
            if (!_endRewardEvent.Equals(0))
            {
                _EndRewardEvent();
            }
            return;
        }

        var conversation = ManagerData.GameData.GetConversation(_endTalk);

        Action action = null;
        if (!_endRewardEvent.Equals(0))
        {
            action = _EndRewardEvent;
        }
        else
        {
            action = FinishTalk;
        }

        UGui.CanvasControl.Instance.HidePanel<UGui.BlockPanel>();

        // Marks the manager busy until the callback clears it. Both callback targets clear the
        // flag.
        _bEventManagerIsBusy = true;
        var talkPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel");
        if (talkPanel != null)
        {
            talkPanel.Play(conversation, action);

            // Covers the screen with the black loading panel when the conversation opens on a
            // background.
            if (conversation.FirstTalkHaveBackground)
            {
                UGui.LoadingPanel loadPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.LoadingPanel>("UGuiPrefabs/LoadingPanel");
                if (loadPanel != null)
                {
                    loadPanel.Refresh(UGui.LoadingParam.BlackParam);
                }
            }
        }

        // Zeroed so a second call cannot replay the same talk.
        _endTalk = 0;
    }

    void _StartDisplayStreetName()
    {
        // The location name is replaced by the current teleport's localized map name when one is
        // set.
        string mapName = ManagerData.GameData.GetMapNameFromMapData(_SceneryName);
        string locationName = ManagerData.GameData.GetLocationNameFromMapData(_SceneryName);

        EventTeleport et = Singleton<TeleportSingleton>.Instance.GetEventTeleport();
        if (et != null)
        {
            if (!string.IsNullOrEmpty(et.LocalizeMapName))
            {
                locationName = LocalizeManager.Instance.GetMessage(et.LocalizeMapName);
            }
        }

        ManagerUI.GameUI.ChapterTitlePanel.SetContentMessage(locationName, mapName);
        // The board's close callback releases the manager and every child, sends
        // EventEntryFinished, hides the block panel and shows the event panel.
        ManagerUI.GameUI.ChapterTitlePanel.BoardOpen(() =>
        {
            _bEventManagerIsBusy = false;
            ResetEventObjectActioning();
            Util.FrameworkManager.Instance.SendMessage("EventEntryFinished");
            UGui.CanvasControl.Instance.HidePanel<UGui.BlockPanel>();
            ShowEventPanel();
        });
    }

    //戰鬥失敗對話
    void _StartBattleFailedTalk()
    {
        Debug.Log("_StartBattleFailedTalk ID:" + _endfailedTalk);
        // Anchors the talk to the battle NPC when one was restored and marks it as processing.
        // Otherwise the talk plays without an anchor. Either way FinishTalk ends it and the ID is
        // zeroed.
        if (_endfailedTalk == 0) return;

        var conversation = ManagerData.GameData.GetConversation(_endfailedTalk);

        UGui.CanvasControl.Instance.HidePanel<UGui.BlockPanel>();
        var talkPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel");
        if (_BattleEventNpc)
        {
            _BattleEventNpc._processingAction = true;
            if (talkPanel != null)
            {
                talkPanel.Play(conversation, FinishTalk, _BattleEventNpc.transform, _BattleEventNpc.CharacterId);
            }
        }
        else if (talkPanel != null)
        {
            talkPanel.Play(conversation, FinishTalk);
        }

        _endfailedTalk = 0;
    }

    /// <summary>
    /// Runs only in the MainEvent scene and reuses an open EventPanel rather than opening a second
    /// one.
    /// </summary>
    void ShowEventPanel()
    {
        if (!Util.SceneHelper.CheckScene(E_Scene.MainEvent)) { return; }

        var eventPanel = UGui.CanvasControl.Instance.FindPanel<UGui.EventPanel>();
        if (eventPanel == null)
        {
            eventPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.EventPanel>("UGuiPrefabs/EventPanel");
        }
    }

    /// <summary>
    /// Shared end-of-talk callback. It releases both NPC flags and the busy flag, then shows a
    /// map-open hint for the last event and resets that event to 0.
    /// </summary>
    void FinishTalk()
    {
        ShowEventPanel();
        if(_BattleEventNpc){
            _BattleEventNpc._processingAction = false;
        }
        if (_CancelEventNpc)
        {
            _CancelEventNpc._processingAction = false;
        }
        _bEventManagerIsBusy = false;
        Util.EventHelper.CheckMapOpenAndShowHint(_lastevent);
        _lastevent = 0;
    }

    //結尾獎勵事件
    void _EndRewardEvent()
    {
        // Leaves without running anything when there is no reward or its flag already exists, but
        // always releases the busy flag first.
        if (_endRewardEvent.Equals(0))
        {
            _bEventManagerIsBusy = false;
            return;
        }

        if (ManagerSave.Flags.ChcekEvent(_endRewardEvent))
        {//事件FLAG已經存在
            _bEventManagerIsBusy = false;
            return;
        }

        _bEventManagerIsBusy = false;

        // After a battle, the reward runs through the battle NPC's own EventAction. Otherwise a
        // temporary EventObj is added to this GameObject, set to the reward ID on Easy, and
        // destroyed by its completion callback.
        if (_BattleEventNpc)
        {//新事件結束後的獎勵事件
            _BattleEventNpc.EventAction();
        }
        else
        {//任務結束後的獎勵事件
            var evtObj = gameObject.AddComponent<EventObj>();
            evtObj.EventSceneSystem = false;
            evtObj.SetEventID(_endRewardEvent, eBattleDifficulty.Easy);
            evtObj.DynamicAction(()=>{
                Destroy(evtObj);
                Util.EventHelper.CheckMapOpenAndShowHint(_lastevent);
                _lastevent = 0;
            });
        }
    }

    //轉場動畫
    public void PlayTransition(bool _isReverse)
    {
        var loadPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.LoadingPanel>("UGuiPrefabs/LoadingPanel");
        loadPanel.Refresh(UGui.LoadingParam.EnterSceneParam);
        UGui.UIAudioHelper.Play(UGui.eAudioType.ChangeScene);
    }

    //判斷有沒有事件正在執行中
    public bool CheckHasEventObjectActioning()
    {

        foreach (EventObj child in _eventChildren)
        {
            if (child.enabled && child._processingAction)
            {
                return true;
            }
        }
        if (_bEventManagerIsBusy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The Unity null check skips children that have been destroyed.
    /// </summary>
    public void ResetEventObjectActioning()
    {
        foreach (EventObj child in _eventChildren)
        {
            if (child)
            {
                child._processingAction = false;
            }
        }
    }

    /// <summary>
    /// 檢查這Event能不能執行(擺地圖道具Event)
    /// </summary>
    /// <returns>The event pre condition.</returns>
    /// <param name="inEvent">In event.</param>
    public bool CheckEventPreCondition(baseEvent inEvent)
    {
        bool condition1 = CheckPrerequisitesCondition(inEvent, 0) == -1 ? false : true;
        bool condition2 = CheckPrerequisitesCondition(inEvent, 1) == -1 ? false : true;

        return condition1 && condition2;
    }

    /// <summary>
    /// Collects enabled children whose horizontal camera distance, multiplied by 100, exceeds 1136
    /// while their vertical distance stays under 15. Children whose hint kind is -1 are skipped.
    /// For example, a distance of 12 gives 1200 and is included with bRight false, while -11 gives
    /// 1100 and is left out. A negative distance sets bRight to true.
    /// </summary>
    public List<EventHintData> GetOutofRangeScreenEventObject()
    {
        List<EventHintData> evnetdata = new List<EventHintData>();
        foreach (EventObj child in _eventChildren)
        {
            if (!child.enabled) continue;

            float distX = child.GetMainCameraDistX();
            float distY = child.GetMainCameraDistY();

            if (Mathf.Abs(distX) * 100 > 1136f && Mathf.Abs(distY) < 15)
            {
                EventHintData h = new EventHintData();
                h.hintkind = child.GetHintKind();
                if (h.hintkind.Equals(-1))
                    continue;
                h.fdist = distX;
                if (distX > 0)
                {
                    h.bRight = false;
                }
                else
                {
                    h.bRight = true;
                }
                h.EventObjTrans = child.transform.position;
                evnetdata.Add(h);
            }
        }
        return evnetdata;
    }
}
