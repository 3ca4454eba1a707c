/*
 * Drives one clickable NPC or scenery object in the event scene: it holds a list of event ids,
 * builds an NGUI input field and hint bubbles above itself, and runs the current event when that
 * field calls back into EventAction. A click starts the LateEventAction coroutine, which plays an
 * optional pre-talk, waits on _talking, then hands the event to SortEvent, which branches by event
 * kind into battle setup, server triggers through ManagerConnect.Event.DoEventTrigger, reward
 * panels and quest panels. _processingAction is the busy flag that these steps share: EventAction
 * sets it, and completion or failure callbacks clear it. LateUpdate reads it to stop wandering,
 * hide hints and suppress random bubble talk. Awake must run before Start, and LateUpdate does
 * nothing until Start has created the input field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Util;
using UGui;
using Obrivel;
using System.Text.RegularExpressions;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// 事件物件
/// </summary>
[AddComponentMenu("valvatec/EventObj")]
public class EventObj : MonoBehaviour
{
    /// <summary>
    /// Event ids are stored as strings and read with int.Parse, so each entry must be a plain
    /// integer. Only the entry at CurEventIndex is run, while Start and InitInputField inspect
    /// entry 0. SetEventID replaces the whole list with one id.
    /// </summary>
    public List<string> EventIDs = new List<string>();

    #region Variables
    /// <summary>
    /// Looked up by GameObject name in Awake, and only in the MainEvent scene when EventSceneSystem
    /// is on, so it can be null elsewhere. Several flag checks then fall back to the static
    /// EventHelper.HasFlag.
    /// </summary>
    public EventManager EManager;

    /// <summary>
    /// Current Event Action Index
    /// </summary>
    public int CurEventIndex = 0;
    /// <summary>
    /// A nonzero id turns on random bubble talk. Awake loads that conversation and seeds both
    /// bubble timers, and LateUpdate runs the bubble cycle only while this stays nonzero.
    /// </summary>
    public int RandomConversationID = 0;

    #region Private Params
    /// <summary>
    /// Resources path of the input field prefab that InitInputField instantiates under IFPanel.
    /// </summary>
    public const string InputFieldPath = "prefab/InputField";
    #endregion

    #region Initialization Params

    /// <summary>
    /// Set by DynamicAction and never reset here. In SimplySignFlag it makes the result message box
    /// open without a title and without the ResetEventObj close callback.
    /// </summary>
    [HideInInspector]
    public bool DynamicEvent = false;

	/// <summary>
	/// When false, Awake skips the scene lookups, Start and LateUpdate return at once, and
	/// ResetEventObj and RefreshEventFlagAndEndEvent skip the event flag refresh.
	/// </summary>
	public bool EventSceneSystem = true;

    public bool UseMovement = false;

	/// <summary>
	/// AddSourceLoader and RemoveSourceLoader manage this reference. ProcessEventObjFace returns
	/// when it is null, and CalDisplayHintPosition waits for its IsReady before caching the
	/// object's height.
	/// </summary>
	public SourceLoader mSourceLoader;

    public enum SourceGroup
    {
        character,
        profilePic,
        scenery,
        vfx,
    }
    public SourceGroup SGroup;

    /// <summary>
    /// Upper bound, in seconds, of the pause between random bubbles. With min 3 and max 5, each new
    /// pause is a float drawn from 3 to 5.
    /// </summary>
    public float RandomBubbleTalkTimeMax = 5f;

    /// <summary>
    /// Lower bound of the bubble pause. Awake also uses it as the delay before the first bubble.
    /// </summary>
    public float RandomBubbleTalkTimeMin = 3f;

    /// <summary>
    /// Seconds a bubble stays visible. LateUpdate counts displaybubbleupdatetime down from this
    /// value and hides the bubble at zero.
    /// </summary>
    public float BubbleTalkDisplayTime = 2f;

    public bool UseArtContent = true;

    public bool CreateCollider = true;

    public string Source = string.Empty;

    /// <summary>
    /// Created in InitInputField from the prefab, with EventAction passed to its Init as the action
    /// to run. LateUpdate returns early while it is null.
    /// </summary>
    public EventInputField InputField;

    /// <summary>
    /// Found by name in Awake. Its x distance to this object decides hint range in
    /// ProcessInputField and facing in ProcessEventObjFace.
    /// </summary>
    public EventCharacter MainChar;

    /// <summary>
    /// Found by name in Start. All hint, name and bubble objects are added as its children, so
    /// ProcessTalkHint returns while it is null.
    /// </summary>
    public GameObject EventInput;

    public float WaitTime = 0f;

    /// <summary>
    /// Passed straight to InputField.Init as the field's scale.
    /// </summary>
    public Vector2 IFScale = Vector2.one;

    public Vector3 MovFromPos = Vector3.zero;

    public Vector3 MovToPos = Vector3.zero;

    public float MovTime = 1f;

    /// <summary>
    /// 随机泡泡说话
    /// </summary>
    private float randomupdatetime = 0.5f;

    /// <summary>
    /// 显示泡泡时间
    /// </summary>
    private float displaybubbleupdatetime = 0.5f;

    /// <summary>
    /// Taken from this object in Awake. LateUpdate tells it to stop wandering whenever
    /// _processingAction is set.
    /// </summary>
    public WanderScript wandercontroller;

    /// <summary>
    /// Shared NGUI parent named "EventInput". Start reuses an existing object with that name, so
    /// every event object's input field lands under the same parent.
    /// </summary>
    private Transform IFPanel;
    #endregion

    #endregion

    #region LinkParams

    /// <summary>
    /// True when the first event id's first character is '3'. It is computed in Start.
    /// </summary>
    private bool _charEvent = false;

    /// <summary>
    /// Busy flag for the whole event flow. EventAction refuses to start while it is set, and each
    /// dispatch branch clears it on success or on a failed server check.
    /// </summary>
    public bool _processingAction = false;

    /// <summary>
    /// Mirrors whether the random bubble is shown. While it is true, ProcessInputField hides talk
    /// hints but keeps the field collider enabled.
    /// </summary>
    private bool _processingrandombubbletalk = false;

    /// <summary>
    /// True while a TalkPanel conversation or the short pre-battle delay is running. CallBattle
    /// clears it, and LateEventAction polls it before and after dispatch.
    /// </summary>
    [HideInInspector]
    private bool _talking = false;

    /// <summary>
    /// Fetched lazily in Start and again in LateUpdate. Its sharedMesh supplies the bounds used for
    /// field and hint positions.
    /// </summary>
    private MeshFilter collidermeshfilter;

    /// <summary>
    /// Re-read from the mesh filter each LateUpdate. When it is null, both position helpers fall
    /// back to GeneralUtility.WorldToNGUIPoint.
    /// </summary>
    private Mesh collidermesh;

    /// <summary>
    /// Conversation id for ProcessCompleteTalk. Zero makes that method return without playing
    /// anything.
    /// </summary>
    private int _completeTalk = 0;

    /// <summary>
    /// Set from ConversationID[1] in the Reciprocation callback. DoReportCompleteTalk plays it
    /// before its callback, or calls the callback at once when it is zero.
    /// </summary>
    private int _reportcompleteTalk = 0;

    /// <summary>
    /// Set in Start when the first event has a nonzero ID and is neither Gift nor EventLottery.
    /// ProcessInputField shows hints and enables the field collider only when it is true.
    /// </summary>
    private bool IsMisssionEventObj;

    /// <summary>
    /// Latches true once the loader is ready and the mesh has nonzero extents, so PosY is captured
    /// only during that first valid reading.
    /// </summary>
    private bool IsGotObjY;

    /// <summary>
    /// Cached half height of the mesh, taken from bounds.extents.y. It stays 0 until captured,
    /// which places hints at the object's pivot height.
    /// </summary>
    private float PosY;

    /// <summary>
    /// 随机泡泡说话
    /// </summary>
    private GameObject _BubbleTalk;

    /// <summary>
    /// Loaded in Awake only inside the MainEvent scene and only when RandomConversationID is
    /// nonzero. GetRandomBubbleTalkData picks a line from its Talks.
    /// </summary>
    private baseConversation _RandomBubbletalkData;

    private UILabel RandomBubbleTalkLabel;

    /// <summary>
    /// Event id saved by the Reciprocation callback. ShowQuestCompletePanel uses it, and
    /// ResetEventPorcessing clears it after showing the map-open hint.
    /// </summary>
    private int ReciprocationMisssionID = 0;

    /// <summary>
    /// Character id from the first "characters" entry of a Reciprocation reply. It is zero when the
    /// reply grants none, and ShowQuestCompletePanel resets it.
    /// </summary>
    private int ReciprocationRewardCharacterID = 0;

    /// <summary>
    /// Experience text from the first characters_exp entry of a Reciprocation reward. It is shown
    /// only for Exp gifts and cleared after the panel opens.
    /// </summary>
    private string ReciprocationMisssionRewardInfo = string.Empty;

    /// <summary>
    /// Localized from the key "&lt;scenery&gt;_&lt;object name&gt;" in Awake. A cosplay character's
    /// custom name overrides it, and it stays empty outside the event scene unless so overridden.
    /// </summary>
    private string NpcName = string.Empty;

    #endregion

    #region Inner Server Link

    /// <summary>
    /// Spine animation fetched lazily in Start and LateUpdate. The quest panels play "Win" and
    /// "Idle" on it.
    /// </summary>
    private SkeletonAnimation SKAnim;

    private Transform MyTransform;

    /// <summary>
    /// Passed to every TalkPanel.Play call alongside this transform.
    /// </summary>
    public int CharacterId = 0;

    #endregion

    #region Callback

    /// <summary>
    /// Stored by DynamicAction only when a non-null callback is given. MainBattle (battle id 0) and
    /// ResetEventObj invoke it, and nothing here clears it after a call.
    /// </summary>
    private System.Action DynamicCallback;

    #endregion

    /// <summary>
    /// Reward parsed in a server callback and held until ResetEventPorcessing shows it in a
    /// RewardPanel. The panel's close handler sets it back to null.
    /// </summary>
    ZalviMex.NetworkData.RewardData tempRewardData = null;

    /// <summary>
    /// Difficulty given to SetEventID. Only MainBattle's battle cache setup uses it, while
    /// ActivityBattle works out its own difficulty.
    /// </summary>
    eBattleDifficulty BattleType = eBattleDifficulty.Easy;

    /// <summary>
    /// Event kept across the little-game callbacks so ProcessLittleGameReturn can read its
    /// conversations and run UpdateMissionStep.
    /// </summary>
    baseEvent TempEvent = null;

    /// <summary>
    /// Result stored by ProcessLittleGameEnd. ProcessLittleGameReturn treats only Perfect as
    /// success.
    /// </summary>
    ZalviMex.eLittleGameResult GameResult = ZalviMex.eLittleGameResult.None;

    /// <summary>
    /// Adds a new SourceLoader on each call and points mSourceLoader at the newest one.
    /// </summary>
    public void AddSourceLoader()
    {
        mSourceLoader = gameObject.AddComponent<SourceLoader>();
    }

    /// <summary>
    /// Returns true when the object has no SourceLoader, using Unity's object-to-bool conversion on
    /// GetComponent.
    /// </summary>
    private bool AddSourceLoaderBtn()
    {
        bool _noloader = !gameObject.GetComponent<SourceLoader>();
        return _noloader;
    }

    /// <summary>
    /// DestroyImmediate removes the component at once. Unity's overloaded null check then reports
    /// the field as null even though it is not reassigned.
    /// </summary>
    public void RemoveSourceLoader()
    {
        if (mSourceLoader == null)
        {
            return;
        }

        DestroyImmediate(mSourceLoader);
    }

    /// <summary>
    /// Awake caches the transform, wires scene references and the NPC name in the event scene, and
    /// applies cosplay data whenever a Spine SourceLoader is present.
    /// </summary>
    void Awake()
    {
        MyTransform = transform;

		// The managers are found by exact object name, so "EventManager" and "EventCharacter" must
		// exist in the MainEvent scene, or GetComponent is called on null.
		if ( EventSceneSystem && SceneHelper.CheckScene ( E_Scene.MainEvent ) )
		{
            EManager = GameObject.Find("EventManager").GetComponent<EventManager>();
            MainChar = GameObject.Find ( "EventCharacter" ).GetComponent<EventCharacter>();
			wandercontroller = GetComponent<WanderScript>();

            if (RandomConversationID != 0)
            {
                // Both timers start from their configured values, so the first bubble waits
                // RandomBubbleTalkTimeMin seconds and then shows for BubbleTalkDisplayTime
                // seconds.
                _RandomBubbletalkData = ManagerData.GameData.GetConversation(RandomConversationID);
                randomupdatetime = RandomBubbleTalkTimeMin;
                displaybubbleupdatetime = BubbleTalkDisplayTime;
            }

            // For example, scenery "Forest" and object "Npc01" produce the lookup key
            // "Forest_Npc01".
            string npcKey = EManager._SceneryName + "_" + MyTransform.name;
            NpcName = LocalizeManager.Instance.GetMessage(npcKey);
        }

        //角色Cosplay
        SourceLoader customsourceloader = this.GetComponent<SourceLoader>();
        // For Spine sources, every digit in the source path is joined into one character id. For
        // example, "a12/b3" becomes "123". A path with no digits, or one too long for int, fails
        // TryParse and skips the cosplay step.
        if (customsourceloader != null && customsourceloader.SourceType == SourceLoader.E_SourceType.SpineData)
        {
            string CharIdString = Regex.Replace(customsourceloader.SourcePath, "[^0-9]", string.Empty);
            int temp;
            if (int.TryParse(CharIdString, out temp))
            {
                // The id must belong to a character the player owns. Its custom name, if set,
                // replaces NpcName, and a nonzero CosplayId swaps the loader's skin before the
                // loader builds the model.
                unitCharacter CosplayCharBase = ManagerSave.Player.FindCharacter(temp);
                if (CosplayCharBase != null)
                {
                    if (!string.IsNullOrEmpty ( CosplayCharBase.CustomName ) )
                    {
                        NpcName = CosplayCharBase.CustomName;
                    }
                    
                    if (CosplayCharBase.CosplayId != 0)
                    {
                        ArtSources cosplayart = CosplayCharBase.CosplayArtSource();
                        customsourceloader.SkinName = cosplayart.Module.SkinName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-runs Start by hand. SetActive(true) calls it so a reactivated object rebuilds its input
    /// field and refreshes its references.
    /// </summary>
    public void DoStart()
    {
        Start();
    }

    // Use this for initialization
    void Start()
    {
		if ( !EventSceneSystem )
		{
			return;
		}

        // Asks the manager to re-evaluate all event objects each time this one starts.
        if (EManager)
        {
            EManager.UpdateEventObjs();
        }
			
		// Input fields are built in every scene except MainGame. IFPanel is created under "UI
		// Root" only when no "EventInput" object exists yet.
		if ( !SceneHelper.CheckScene( E_Scene.MainGame ) )
		{
	        if (IFPanel == null)
	        {
	            if (!GameObject.Find("EventInput"))
	            {
	                // NGUITools.AddChild with no prefab creates an empty child. Naming it
	                // "EventInput" lets later objects and the EventInput lookup below find it.
	                IFPanel = NGUITools.AddChild ( GameObject.Find ( "UI Root" ) ).transform;
	                IFPanel.name = "EventInput";
	            }
	            else
	            {
	                IFPanel = GameObject.Find("EventInput").transform;
	            }
	        }
            // Relies on IFPanel having been set just above, because InitInputField parents the new
            // field under it.
            InitInputField();
		}


        // Only the first id decides character-event status and mission status. Its kind also
        // controls whether hints ever appear, since Gift and EventLottery objects never become
        // mission objects.
        if (EventIDs.Count > 0)
        {
            _charEvent = EventIDs[0].Substring ( 0 , 1 ).Equals ( "3" );

            baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[0]));
            // An event whose ID is 0 is treated as not a mission object and leaves
            // IsMisssionEventObj false.
            if(_event.ID != 0 && _event.Kind != E_EventKind.Gift && _event.Kind != E_EventKind.EventLottery )
            {
                IsMisssionEventObj = true;
            }
        }

        // For EventManager Obtain Value
        EventInput = GameObject.Find("EventInput");


        // Both lookups are cached here and retried in LateUpdate, so components added after Start
        // are still found.
        if (collidermeshfilter == null)
        {
            collidermeshfilter = GetComponent<MeshFilter>();
        }


        if ( SKAnim == null )
        {
            SKAnim = GetComponent<SkeletonAnimation> ();
        }
    }

    /// <summary>
    /// Polls every 0.2 seconds until NGUI has a current camera, then builds the input field.
    /// </summary>
    private IEnumerator LateInitInputField()
    {
        while ( UICamera.currentCamera == null )
        {
            yield return new WaitForSeconds(0.2f);
        }
        InitInputField();
    }

	// Update is called once per frame
	void LateUpdate ()
	{
        // Each frame the order is: refresh the mesh, move the field, update collider and hints,
        // update wander state, run the bubble cycle, then retry the Spine lookup.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if ( !EventSceneSystem )
        {
            return;
        }

        // Objects that never received an input field, such as those in the MainGame scene, skip
        // all per-frame work, including bubble talk.
        if (InputField == null)
        {
            return;
        }

        if (collidermeshfilter == null)
        {
            collidermeshfilter = GetComponent<MeshFilter>();
        }
        // The mesh is re-read every frame so that a mesh assigned after Start is picked up for
        // positioning.
        if (collidermeshfilter && collidermeshfilter.sharedMesh)
        {
            collidermesh = collidermeshfilter.sharedMesh;
        }

        RepositionInputField();

        ProcessInputField();
         

        if (wandercontroller)
            wandercontroller.SetStopWander(_processingAction);

        // For RandomBubbleTalk
        if (RandomConversationID != 0)
        {
            // While this object or any other event object is acting, the bubble is hidden and the
            // rest of the frame is skipped.
            if (_processingAction || EManager.CheckHasEventObjectActioning())
            {
                ProcessBubbleTalk(false);
                return;
            }
            else
            {                
                // While a bubble is visible, it is repositioned every frame. Once the display
                // countdown reaches zero it is hidden and the countdown is reset for the next
                // bubble.
                if (_BubbleTalk && _BubbleTalk.activeSelf)
                {
                    //displaytime條件實作
                    displaybubbleupdatetime -= Time.deltaTime;
                    ProcessBubbleTalk(true);
                    if (displaybubbleupdatetime <= 0f)
                    {
                        displaybubbleupdatetime = BubbleTalkDisplayTime;
                        ProcessBubbleTalk(false);
                    }
                }
                else
                {
                    // For 每隔一段時間
                    randomupdatetime -= Time.deltaTime;

                    // When the pause expires, a new pause is drawn first and then a line is picked
                    // and shown. With min 3 and max 5, a pause of about 4.2 seconds could follow.
                    if (randomupdatetime < 0)
                    {

                        randomupdatetime = (Random.Range(RandomBubbleTalkTimeMin, RandomBubbleTalkTimeMax));
                        if (!_processingAction)
                        {
                            GetRandomBubbleTalkData();
                            ProcessBubbleTalk(true);
                        }
                    }
                }
            }

        }
        

        if (SKAnim == null)
        {
            SKAnim = GetComponent<SkeletonAnimation>();
        }

    }

    #region Function


    /// <summary>
    /// Does nothing once a field exists. Otherwise it instantiates the prefab under IFPanel and
    /// names it after this object, places it, and passes EventAction to the field.
    /// </summary>
    private void InitInputField()
    {
        if (InputField != null)
        {
            return;
        }


        GameObject inputObj = Resources.Load<GameObject>( InputFieldPath );
        GameObject iObj = NGUITools.AddChild(IFPanel.gameObject, inputObj);

        iObj.name = name;

        // The initial placement uses the same calculation that RepositionInputField repeats every
        // frame.
        iObj.transform.position = CalFieldPosition();

        InputField = iObj.GetComponent<EventInputField>();
        if (InputField != null)
        {
	        InputField.Init ( EventAction , IFScale);
            int _id;
            // A lottery event raises the field's depth by 2, which draws it above neighbouring
            // fields.
            if (EventIDs.Count > 0 && int.TryParse ( EventIDs[ 0 ] , out _id ) )
            {
                if (ManagerData.GameData.GetEvent(_id).Kind == E_EventKind.EventLottery)
                {
                    InputField.AddDepth(2);
                }
            }
        }
    }

    /// <summary>
    /// Fits the field's BoxCollider to the mesh. For extents (1, 2, 0), the size becomes (120, 290,
    /// 0): each extent is multiplied by 120, then 50 is added to y. The center is raised by the
    /// same 50.
    /// </summary>
    private void CalMeshColliderBound()
    {        
        if ( collidermesh )
        {
            Vector3 tempBound = collidermesh.bounds.extents;


            var _fieldcollider = InputField.GetComponent<BoxCollider>();
            if (_fieldcollider != null)
            {
                float _addheight = 50f;

                var _tempsize = tempBound * 100f * 1.2f;
                _tempsize.y += _addheight;

                _fieldcollider.center = new Vector3(0, _addheight);
                _fieldcollider.size = _tempsize;
            }
        }
    }

    /// <summary>
    /// Moves from world space to UI space. The point is raised by the mesh's y extent, projected to
    /// screen with the main camera, then unprojected with the NGUI camera, or the main camera if
    /// none. z is forced to 1 in both branches.
    /// </summary>
    private Vector3 CalFieldPosition()
    {   
        Vector3 result = new Vector3(0, 0, 1);

        if ( collidermesh )
        {            
            var vector = MyTransform.position;

			vector.y += collidermesh.bounds.extents.y;

            var v3 = Camera.main.WorldToScreenPoint( vector );

            var cam = UICamera.currentCamera != null ? UICamera.currentCamera : Camera.main;

            Vector2 p = cam.ScreenToWorldPoint(v3);

            result = new Vector3(p.x, p.y, 1);
        }
        else
        {
            result = GeneralUtility.WorldToNGUIPoint(this.transform);
        }
        result = new Vector3(result.x, result.y, 1);

        return result;
    }

    /// <summary>
    /// Works like CalFieldPosition but raises the point by 2.2 times the cached PosY instead of the
    /// live extents. For example, PosY 1.5 places hints 3.3 units above the pivot.
    /// </summary>
    private Vector3 CalDisplayHintPosition()
    {
        Vector3 result = new Vector3(0, 0, 1);

        if ( collidermesh )
        {
            var vector = MyTransform.position;

            // Capture is attempted only until the loader is ready and the mesh has nonzero
            // extents. After that, PosY stays fixed even if the mesh changes.
            if (IsGotObjY == false)
            {
                if (mSourceLoader != null && mSourceLoader.IsReady == true)
                {
                    if (collidermesh)
                    {
                        if (collidermesh.bounds.extents.Equals(Vector3.zero) == false)
                        {
                            IsGotObjY = true;
                        }
                    }

                    if (collidermesh.bounds.extents.y > 0f)
                    {
                        PosY = collidermesh.bounds.extents.y;
                    }
                }
            }

            vector.y += PosY * 2.2f;

            var v3 = Camera.main.WorldToScreenPoint( vector );

            var cam = UICamera.currentCamera != null ? UICamera.currentCamera : Camera.main;

            Vector2 p = cam.ScreenToWorldPoint(v3);

            result = new Vector3(p.x, p.y, 1);
        }
        else
        {
            result = GeneralUtility.WorldToNGUIPoint(this.transform);
        }
        result = new Vector3(result.x, result.y, 1);

        return result;
    }


    // Edit Position
    private void RepositionInputField()
    {
        if (InputField == null)
        {
            return;
        }

        // Called every LateUpdate so the field follows the object and camera.
        InputField.transform.position = CalFieldPosition();
    }

    /// <summary>
    /// Replaces all ids with the single given id. CurEventIndex is left unchanged, so it must be 0
    /// for the new id to be read. The default argument 0 is the enum value cast from zero.
    /// </summary>
    public void SetEventID ( int _eventID , eBattleDifficulty inType = 0)
    {
        EventIDs.Clear();
        EventIDs.Add(_eventID.ToString());

        BattleType = inType;
    }

    /// <summary>
    /// Runs the event as if clicked. A null argument keeps any earlier callback, and DynamicEvent
    /// stays true afterwards.
    /// </summary>
    public void DynamicAction(System.Action _callback = null)
    {
        if (_callback != null)
        {
			DynamicCallback = _callback;
        }
		DynamicEvent = true;
        EventAction( );
	}


    /// <summary>
    /// Refuses to start while the object is inactive, already acting, or while any other event
    /// object is acting. The last check is skipped when no manager exists.
    /// </summary>
    public void EventAction()
    {
        if ( !this.gameObject.activeSelf ||
            _processingAction )
        {
            return;
        }

        if (EManager != null && EManager.CheckHasEventObjectActioning())
        {
            return;
        }

        _processingAction = true;
        // Clearing the bubble flag lets ProcessInputField stop treating the bubble as visible
        // during the action.
        _processingrandombubbletalk = false;

        // Makes this object and the main character face each other before any talk starts.
        ProcessEventObjFace();

        StartCoroutine( LateEventAction() );
    }


    /// <summary>
    /// Runs one event: fetches it by CurEventIndex, plays the pre-talk, waits until _talking
    /// clears, dispatches by kind, then waits again while any talk started by the dispatch is still
    /// playing.
    /// </summary>
    private IEnumerator LateEventAction()
    {
        baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
        
        ProcessPreTalk(_event);
        // Checks once per frame, so dispatch starts no earlier than the frame after the pre-talk
        // finishes.
        while (_talking)
        {
            yield return new WaitForEndOfFrame();
        }

        // Process Update

        if (_event.Kind == E_EventKind.MixMission || 
            _event.Kind == E_EventKind.Activity || 
            _event.Kind == E_EventKind.Skill || 
            _event.Kind == E_EventKind.Reciprocation || 
            _event.Kind == E_EventKind.MixList)
        {

            // For these kinds the event flag acts as a gate. Without a manager, Activity always
            // dispatches and the others dispatch only when unflagged. With a manager, an unflagged
            // event dispatches directly or asks for confirmation. A flagged event dispatches
            // nothing here.
            if (_event.Kind == E_EventKind.Activity && EManager == null)
            {

                SortEvent(_event);

            }
            else if (EManager == null)
            {
                if (!EventHelper.HasFlag(E_PrerequisitesKind.Event, _event.ID))
                {
                    SortEvent(_event);
                }
            }
            else if (!EManager.HasFlag(E_PrerequisitesKind.Event, _event.ID))
            {
                // No confirm text means the event dispatches at once. Otherwise a confirm box uses
                // that text as its body.
                if (string.IsNullOrEmpty(EventHelper.GetConfirmConversation(_event)))
                {
                    SortEvent(_event);
                }
                else
                {
                    string _info = string.Equals(EventHelper.GetConfirmConversation(_event), string.Empty) ? 
                        LocalizeManager.Instance.GetMessage("RequestMission_Start") : 
                        EventHelper.GetConfirmConversation(_event);

                    // Accepting re-reads the event through ProcessGetEvent and dispatches it.
                    // Refusing plays the refusal conversation through ProcessRefuseEventTalk.
                    MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest"), _info, (bool result) =>
                    {
                        if(result)
                        {
                            ProcessGetEvent();
                        }
                        else
                        {
                            ProcessRefuseEventTalk();
                        }
                    });
                }
            }

        }
        else
        {
            // All other kinds, such as Battle, Gift, Conversation and EventLottery, dispatch
            // without a flag check.
            SortEvent(_event);
        }

        // Polls every 0.1 seconds, so the coroutine ends only after talks started during dispatch
        // have finished.
        while (_talking)
        {
            yield return new WaitForSeconds(0.1f);
        }

    }

    private void ProcessGetEvent()
    {

        // Re-reads the event from CurEventIndex instead of capturing it, so the index must not
        // change while the confirm box is open.
        baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));

        SortEvent(_event);
    }

    private void ProcessRefuseEventTalk()
    {
        baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
        // Conversation slot 3 holds the refusal talk. When it is 0, the action simply ends.
        // Otherwise the talk plays and CompleteRefuseEventTalk clears both _talking and the busy
        // flag.
        if (_event.ConversationID[3] != 0)
        {
            _talking = true;
            baseConversation _talk = ManagerData.GameData.GetConversation(_event.ConversationID[3]);
            TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
            if (panel != null)
            {
                panel.Play(_talk, CompleteRefuseEventTalk , MyTransform , CharacterId);
            }
        }
        else
        {
            _processingAction = false;
            Debug.Log("ProcessRefuseEventTalk ConversationID Empty!!");
        }
    }

    private void CompleteRefuseEventTalk()
    {
        CallBattle();
        _processingAction = false;
    }

    /// <summary>
    /// Talks that are skipped still set _talking and clear it 0.1 seconds later through Invoke, so
    /// the coroutine waits briefly. The "IsFirstBattle" preference is written as 0 on a skip and 1
    /// otherwise.
    /// </summary>
    private void ProcessPreTalk(baseEvent _event)
    {
        if (IsTalkNeedStart(_event) == false)
        {
            PlayerPrefs.SetInt("IsFirstBattle", 0);
            _talking = true;
            Invoke ( "CallBattle" , 0.1f );
            return;
        }

        PlayerPrefs.SetInt("IsFirstBattle", 1);
        
        // An empty slot 0 returns without setting _talking, so dispatch follows on the next frame.
        if (_event.ConversationID[0].Equals(0))
        {
            return;
        }


        _talking = true;
        baseConversation _talk = ManagerData.GameData.GetConversation ( _event.ConversationID[0] );


        // For a MixMission whose mission flag is already set, conversation slot 2, when nonzero,
        // replaces the opening talk.
        if (_event.Kind == E_EventKind.MixMission)
        {
            var _pass = EManager != null ? EManager.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID) : EventHelper.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);
            if (_pass && _event.ConversationID[2] != 0)
            {
                _talk = ManagerData.GameData.GetConversation(_event.ConversationID[2]);
            }
        }

        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
        if (panel != null)
        {
            // When the talk ends, CallBattle clears _talking and releases the coroutine.
            panel.Play(_talk, CallBattle , MyTransform , CharacterId );
        }
    }

    /// <summary>
    /// Only clears _talking. Both pre-talk paths and ProcessCompleteTalk use it as their completion
    /// callback.
    /// </summary>
    private void CallBattle()
    {
        _talking = false;
    }

	/// <summary>
	/// Only Battle and Activity events can skip their opening talk, and they do so when slot 0 is
	/// empty or when an Easy-difficulty battle flag already exists for their battle. For example, a
	/// Battle already cleared on Easy plays no talk again.
	/// </summary>
	private bool IsTalkNeedStart( baseEvent _event )
	{
		if ( _event.Kind != E_EventKind.Battle &&
		    _event.Kind != E_EventKind.Activity )
		{
			return true;
		}

		if ( _event.ConversationID[0].Equals(0) )
        {
			return false;
        }

        if (ManagerSave.Flags.HasBattleFlag(_event.BattleID, eBattleDifficulty.Easy) == true)
        {
            return false;
        }

		return true;
	}

    /// <summary>
    /// Sort event to _Kind
    /// </summary>
    /// <param name="_event"></param>
    private void SortEvent(baseEvent _event)
    {
        // Sends the event's kind and id to the analytics singleton before dispatching.
        Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Event.ToString(), _event.Kind.ToString(), _event.ID.ToString(), 0);

        // Conversation and Teaching need no server call and just end the action. Course reuses the
        // MainBattle path, and Skill goes to battle only when a battle id is set.
        switch (_event.Kind)
        {
            case E_EventKind.Battle:
                MainBattle(_event);
                break;
            case E_EventKind.Activity:
                ActivityBattle(_event);
                break;
            case E_EventKind.Skill:
                if(_event.BattleID != 0)
                    MainBattle(_event);
                else
                    SimplySignFlag(_event);
                break;
            case E_EventKind.MixMission:
                MixMission(_event);
                break;
            case E_EventKind.Gift:
                Gift(_event);
                break;
            case E_EventKind.Conversation:
                FinishEventTrigger();
                break;
            case E_EventKind.Teaching:
                FinishEventTrigger();
                break;
            case E_EventKind.EventLottery:
                EventLottery(_event);
                break;
            case E_EventKind.MixList:
                MixList(_event);
                break;
            case E_EventKind.Course:
                MainBattle(_event);
                break;
            case E_EventKind.Reciprocation:
                Reciprocation(_event);
                break;
            case E_EventKind.UpdateMissionStep:
                ProcessProgressUpdate(_event);
                break;
        }
    }


    private void FinishEventTrigger()
    {
        _processingAction = false;
    }

    /// <summary>
    /// With battle id 0, the event only marks a mission. If MarkFinishedMissionID is already among
    /// the mission flags, the action ends and DynamicCallback runs. Otherwise the server trigger
    /// runs, and on success UpdateMission refreshes flags before the same ending. A failed server
    /// check just ends the action.
    /// </summary>
    private void MainBattle(baseEvent _event)
    {
        if (_event.BattleID == 0)
        {
            bool _hasdone = false;
            // The loop does not break, and any matching mission id sets the flag.
            foreach (unitMission _m in ManagerSave.Flags.MissionFlags)
            {
                if (_m.ID == _event.MarkFinishedMissionID)
                {
                    _hasdone = true;
                }
            }
            if (_hasdone)
            {

                _processingAction = false;

                if (DynamicCallback != null)
                {
                    DynamicCallback();
                }

                return;
            }
            else
            {
                JSONObject _postData = new JSONObject();
                _postData.AddField("eventkind", (int)_event.Kind);
                _postData.AddField("eventid", _event.ID);
                ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback)
                {
                    if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback) == false)
                    {
                        _processingAction = false;
                        return;
                    }
                    UpdateMission();
                    _processingAction = false;

                    if (DynamicCallback != null)
                    {
                        DynamicCallback();
                    }
                });

                return;
            }
        }
        else
        {
            // With a battle id, the battle and event caches are written before the prepare panel
            // opens. The action is marked finished right away while the panel carries the flow on.
            ManagerTempInfo.Temp.NewBattleCache.Setup(_event.ID, _event.BattleID, BattleType, true, string.Empty);
             ManagerTempInfo.Temp.NewBattleCache.BattleBeginLocalCache();
            ManagerTempInfo.Temp.EventCache.SaveCache();

            BattlePreparePanel _panel = CanvasControl.Instance.ShowPanel<BattlePreparePanel>("UGuiPrefabs/BattlePreparePanel");

            if (_panel != null)
            {
                _panel.ShowPage();
            }

            _processingAction = false;
        }

    }

    /// <summary>
    /// Difficulty starts at Easy. For a daily Activity, a full-star Easy flag raises it to Hard,
    /// and a full-star Hard flag raises it to Extreme. For example, full stars on Easy but not on
    /// Hard give Hard.
    /// </summary>
    private void ActivityBattle(baseEvent _event)
    {
        eBattleDifficulty _difficulty = eBattleDifficulty.Easy;

        // Daily basic event support
        if (_event.bDailyEvent && _event.Kind == E_EventKind.Activity)
        {
            BattleFlag BattleFlag = ManagerSave.Flags.GetBattleFlag(_event.BattleID, _difficulty);

            if (BattleFlag.IsFullStar == true)
            {
                _difficulty = eBattleDifficulty.Hard;
                BattleFlag = ManagerSave.Flags.GetBattleFlag(_event.BattleID, _difficulty);
                if (BattleFlag.IsFullStar == true)
                {
                    _difficulty = eBattleDifficulty.Extreme;
                }
            }
        }

        //Cache the Event temp Static values
        ManagerTempInfo.Temp.NewBattleCache.Setup(_event.ID , _event.BattleID , _difficulty , false , name );
        ManagerTempInfo.Temp.NewBattleCache.BattleBeginLocalCache();

        ManagerTempInfo.Temp.EventCache.SaveCache();

        BattlePreparePanel _panel = CanvasControl.Instance.ShowPanel<BattlePreparePanel>("UGuiPrefabs/BattlePreparePanel");
        if (_panel != null)
        {
            _panel.ShowPage();
        }

        _processingAction = false;
    }

    /// <summary>
    /// The mission flag comes from the manager when one exists, otherwise from the static
    /// EventHelper.
    /// </summary>
    private void MixMission(baseEvent _event)
    {
        bool _pass = true;

        if (EManager == null)
        {
            _pass = EventHelper.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);
        }
        else
        {
            _pass = EManager.HasFlag(E_PrerequisitesKind.Mission, _event.MixMissionID);
        }

        // A mix mission is signed only when its mission flag is not yet set. When the flag is
        // already set, nothing further runs here and the action ends.
        if (_pass == false)
        {
            SimplySignFlag(_event);
        }
        else
        {
            _processingAction = false;
        }
    }

    /// <summary>
    /// Sends the trigger and disables this component until a callback re-enables it. While
    /// disabled, Unity stops calling LateUpdate, so field positioning, hints and bubbles freeze. A
    /// failed server check re-enables the component and ends the action.
    /// </summary>
    private void UpdateMissionStep(baseEvent _event)
    {
        JSONObject _postData = new JSONObject();
        _postData.AddField("eventkind", (int)_event.Kind);
        _postData.AddField("eventid", _event.ID);

        ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback)
        {
            if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback) == false)
            {
                _processingAction = false;
                enabled = true;
                return;
            }

            baseMission _mission = ManagerData.GameData.GetMission(_event.MixMissionID);
            string _missioninfo = string.Empty;
            // The progress text is built as ": count/required". For example, mission_count 2
            // against a request count of 5 gives ": 2/5".
            if (_callback.HasField("mission_count") == true)
            {
                string _missioncount = _callback["mission_count"].ToString();
                _missioninfo = ": " + _missioncount + "/" + _mission.MissionRequestCount;
            }
            else
            {
                // Fixed fallback text shown when the reply carries no mission count.
                _missioninfo = "請洽Server!!";
            }

            // Items or materials listed under "take" are deducted according to the event's
            // TaskKind.
            if (_callback["take"].Count > 0)
            {
                switch (_event.TaskKind)
                {
                    case E_OwnerKind.Item:
                        ManagerSave.GameSave.FinishDecItems(_callback);
                        break;
                    case E_OwnerKind.Material:
                        ManagerSave.GameSave.FinishDecMaterials(_callback);
                        break;
                }
            }

            // This runs ResetEventPorcessing before any new reward is stored. If no earlier reward
            // is pending, this pass only refreshes flags, and the quest panel's close callback
            // later runs it again to show the reward stored below.
            UpdateMission();

            if (_callback["reward"].Count > 0)
            {
                LogParam _logparam = new LogParam();
                _logparam.Event = string.Empty;
                _logparam.Action = "UpdateMissionStep";
                _logparam.Label = string.Empty;
                _logparam.Value = 0;
                tempRewardData = ManagerSave.Player.UpdateReward(_callback["reward"], _logparam);
            }

            ShowQuestUpdatePanel(_event.ID, _missioninfo);
        });

        enabled = false;
    }

    /// <summary>
    /// Thin wrapper that starts the flag refresh and any pending reward display.
    /// </summary>
    private void UpdateMission()
    {
        ResetEventPorcessing();
    }

    /// <summary>
    /// Blocks only on a full equipment bag, because type 1 skips the already-owned-character check.
    /// On success it deducts the "take" entries and stores reward details. It then plays the report
    /// talk from slot 1, if any, before the completion panel opens.
    /// </summary>
    private void Reciprocation(baseEvent _event)
    {
        UIAudioHelper.Play(eAudioType.MissionAccept);

        if (CheckBackPackLimit(_event, 1))
        {
            _processingAction = false;
            return;
        }

        JSONObject _postData = new JSONObject();
        _postData.AddField("eventkind", (int)_event.Kind);
        _postData.AddField("eventid", _event.ID);
        ManagerInfo.ValvatecLog("Do Reciprocation", _postData, ManagerInfo.LogType.Normal);
        ManagerInfo.ValvatecLog("myGameObject", this.gameObject.name, ManagerInfo.LogType.Normal);
        ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback)
        {
            if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback) == false)
            {
                _processingAction = false;
                return;
            }
            if (_callback["take"].Count > 0)
            {
                switch (_event.TaskKind)
                {
                    case E_OwnerKind.Item:
                        ManagerSave.GameSave.FinishDecItems(_callback);
                        break;
                    case E_OwnerKind.Material:
                        ManagerSave.GameSave.FinishDecMaterials(_callback);
                        break;
                }
            }

            ReciprocationMisssionID = _event.ID;
            ReciprocationMisssionRewardInfo = string.Empty;
            _reportcompleteTalk = _event.ConversationID[1];

            // Only the first character in the reply is kept for the reward popup.
            if (EventHelper.IsGotCharacter(_callback))
            {
                ReciprocationRewardCharacterID = _callback["characters"][0]["character_id"].IntNum;
            }

            if (_callback["reward"].Count > 0)
            {
                LogParam _logparam = new LogParam();
                _logparam.Event = eTrackerEvent.Event.ToString();
                _logparam.Action = "EventReciprocation";
                _logparam.Label = string.Empty;
                _logparam.Value = 0;
                tempRewardData = ManagerSave.Player.UpdateReward(_callback["reward"], _logparam);

                // Experience text is taken from the first characters_exp entry only.
                if (tempRewardData.characters_exp != null && tempRewardData.characters_exp.Count > 0)
                {
                    ReciprocationMisssionRewardInfo = tempRewardData.characters_exp[0].GetInfoString();
                }

                // Both reward and no-reward paths run the same report talk and completion panel.
                // They differ only in whether tempRewardData was set.
                DoReportCompleteTalk(ShowQuestCompletePanel);
            }
            else
            {
                DoReportCompleteTalk(ShowQuestCompletePanel);
            }

        });
    }

    /// <summary>
    /// A rewarded character opens a PetIsComing popup for a level-1 copy, which leads into the
    /// character detail panel. The quest result panel opens in mode 1 with exp text and a Win
    /// animation for Exp gifts, otherwise in mode 0. Closing it runs ResetEventPorcessing.
    /// </summary>
    private void ShowQuestCompletePanel()
    {
        UIAudioHelper.Play(eAudioType.MissionFinish);

        if (ReciprocationRewardCharacterID != 0)
        {
            unitCharacter Reward_Char = new unitCharacter();
            Reward_Char.Character_SetInfo(ReciprocationRewardCharacterID);
            Reward_Char.Level = 1;

            CanvasControl.Instance.ShowPanel<PetIsComing>("UGuiPrefabs/PetIsComing").Refresh(Reward_Char, () =>
            {

                CharacterDetailPanel _panel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");

                _panel.Refresh(Reward_Char);
            });
        }

        baseEvent _event = ManagerData.GameData.GetEvent(ReciprocationMisssionID);

        QuestResultPanel _panel2 =  CanvasControl.Instance.ShowPanel<QuestResultPanel>("UGuiPrefabs/QuestResultPanel");

        if (_event.Gift.GiftKind == E_OwnerKind.Exp )
        {
            _panel2.Refresh(ReciprocationMisssionID, 1, ReciprocationMisssionRewardInfo, ResetEventPorcessing);

            SKAnim.PlayAnim("Win", 1f, true);
        }
        else
        {
            _panel2.Refresh(ReciprocationMisssionID, 0, string.Empty, ResetEventPorcessing);
        }
        

        // Cleared after the panels are opened so the next reciprocation starts with no leftover
        // reward info.
        ReciprocationMisssionRewardInfo = string.Empty;
        ReciprocationRewardCharacterID = 0;
    }

    /// <summary>
    /// Mode 2 of QuestResultPanel shows mission progress. Closing it runs ResetEventPorcessing.
    /// </summary>
    private void ShowQuestUpdatePanel( int UpdateMissionEventID, string _info )
    {
        UIAudioHelper.Play(eAudioType.MissionUpdate);

        QuestResultPanel _panel = CanvasControl.Instance.ShowPanel<QuestResultPanel>("UGuiPrefabs/QuestResultPanel");

        if (_panel != null)
        {
            _panel.Refresh(UpdateMissionEventID, 2, _info, ResetEventPorcessing);
        }
        

    }

    /// <summary>
    /// Send Gift and Flag
    /// </summary>
    /// <param name="_event"></param>
    void Gift(baseEvent _event)
    {
        // Type 0 blocks gifts of an already-owned character as well as gifts that would overflow
        // the equipment bag. On success, the focused stage info in an open battle menu is
        // refreshed, and a reward panel opens whose close runs ResetEventObj. The busy flag clears
        // as soon as the panel is shown.
        if (CheckBackPackLimit(_event))
        {
            _processingAction = false;
            return;
        }

        JSONObject _postData = new JSONObject ();
		_postData.AddField ("eventkind", (int)_event.Kind);
		_postData.AddField ("eventid", _event.ID);
        ManagerInfo.ValvatecLog("Send Gift" , _postData , ManagerInfo.LogType.Normal );
        ManagerInfo.ValvatecLog("myGameObject", this.gameObject.name, ManagerInfo.LogType.Normal);
        ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback) {
			if ( ManagerInfo.ServerCallbackCheck ( LocalizeManager.Instance.GetMessage ("EventObj_Error") , _callback ) == false )
			{
                _processingAction = false;
                enabled = true;
                return;
			}

            UIAudioHelper.Play(eAudioType.MissionFinish);

            BattleMenuNewPanel _panel = CanvasControl.Instance.FindPanel<BattleMenuNewPanel>();
            if (_panel != null)
            {
                _panel.MBPage.MBStageUi.RefreshFocusStageInfo( eBattleDifficulty.Easy );
            }

            if (_callback.HasField("reward") == true)
            {
                LogParam _logparam = new LogParam();
                _logparam.Event = string.Empty;
                _logparam.Action = "EventGift";
                _logparam.Label = string.Empty;
                _logparam.Value = 0;
                ZalviMex.NetworkData.RewardData _data = ManagerSave.Player.UpdateReward(_callback["reward"], _logparam);

                RewardPanel _panel2 = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                _panel2.Refresh(_data, ResetEventObj);
            }
            else
            {
                ResetEventObj();
            }

            _processingAction = false;
        });

        // Stays disabled until ResetEventObj or the failure branch sets enabled back to true.
        enabled = false;
    }

    /// <summary>
    /// Requires the MainPart2 tutorial to be finished and room in the equipment bag. The server
    /// call posts the scenery name, not the event id. On success, the returned lottery counts are
    /// saved, any reward is shown, and this object is registered with the manager and hidden.
    /// </summary>
    private void EventLottery(baseEvent _event)
    {

		TutorialManager _tutorial_manager = Util.FrameworkManager.GetFramework<TutorialManager>();
		if ( !_tutorial_manager.IsTutorialFinished( E_TutorialFlag.MainPart2 ) )
		{
			_processingAction = false;
            return;
        }

        UIAudioHelper.Play(eAudioType.Light);

        if (CheckBackPackLimit(_event, 1))
        {
            _processingAction = false;
            return;
        }   

        JSONObject _postData = new JSONObject();
        _postData.AddField("eventkind", (int)_event.Kind);
        _postData.AddField("eventid", EManager._SceneryName);

        ManagerInfo.ValvatecLog("Send Gift", _postData, ManagerInfo.LogType.Normal);
        ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback)
        {
            if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback) == false)
            {
                _processingAction = false;
                enabled = true;
                return;
            }
            int _eventid;
            // The reply's "id" comes back as a string, and a value that does not parse is stored
            // as 0.
            int eventid = int.TryParse(_callback.GetStrValue("id"), out _eventid) ? _eventid : 0;
            int chance = _callback.GetIntValue("chance");
            int used = _callback.GetIntValue("used");
            ManagerSave.Player.SetMapEventLottery(eventid, used, chance);

            if (_callback.HasField("reward"))
            {
                LogParam _logparam = new LogParam();
                _logparam.Event = eTrackerEvent.Event.ToString();
                _logparam.Action = "EventLottery";
                _logparam.Label = string.Empty;
                _logparam.Value = 0;
                RewardData _data = ManagerSave.Player.UpdateReward(_callback["reward"], _logparam);

                RewardPanel _panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                _panel.Refresh(_data, null);
            }

            EManager.LotteryEventObjList.Add(this);

            // Hides both this object and its input field. EventPanel then receives this object's
            // position for its explore update.
            UIHelper.SetActive(this.gameObject, false);
            UIHelper.SetActive(InputField, false);

            EventPanel _pagenl = CanvasControl.Instance.FindPanel<EventPanel>();
            if (_pagenl != null)
            {
                _pagenl.ReceiveExploreUpdate(MyTransform.position);
            }

            _processingAction = false;
        });

        enabled = false;
    }

    private void MixList(baseEvent _event)
    {
        SimplySignFlag(_event);
    }

    /// <summary>
    /// Shared by Skill events without a battle, MixMission and MixList. After a successful trigger,
    /// it builds an acquisition message, refreshes the matching flag set, and ends the action.
    /// Skill events go straight to ResetEventObj with no message.
    /// </summary>
    public void SimplySignFlag(baseEvent _event)
    {
        JSONObject _postData = new JSONObject();
        _postData.AddField("eventkind", (int)_event.Kind);
        _postData.AddField("eventid", _event.ID);

        ManagerConnect.Event.DoEventTrigger(_postData, delegate (JSONObject _callback)
        {
            if (ManagerInfo.ServerCallbackCheck(LocalizeManager.Instance.GetMessage("EventObj_Error"), _callback) == false)
            {
                _processingAction = false;
                enabled = true;
                return;
            }

            UIAudioHelper.Play(eAudioType.MissionAccept);

            string _msg = string.Empty;
            string _title = string.Empty;

            switch (_event.Kind)
            {
                case E_EventKind.MixMission:
                    baseMission _mission = ManagerData.GameData.GetMission(_event.MixMissionID);
                    _title = LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest");
                    // The message is a localized "obtained" label, the category label, a colon and
                    // newline, then the mission name in a bold colored span.
                    _msg += LocalizeManager.Instance.GetMessage("EventObj_Get")
                        + " " + LocalizeManager.Instance.GetMessage("EventObj_GetMissionRequest") + "：\n<b><color=#d6462d>";
                    _msg += _mission.Name;
                    _msg += "</color></b>";
                    // ResetEventObj runs once the mission flags have refreshed, independently of
                    // the message box.
                    ManagerSave.Flags.RefreshMissionFlags(ResetEventObj);
                    break;
                case E_EventKind.MixList:
                    baseMix _mix = ManagerData.GameData.GetMix(_event.MixListID);
                    _msg += LocalizeManager.Instance.GetMessage("Label_Get")
                        + " " + LocalizeManager.Instance.GetMessage("EventObj_MixList") + "：\n<b><color=#d6462d>";
                    _msg += _mix.Name;
                    _msg += "</color></b>";
                    // Mix flags are refreshed with no callback, so for MixList only the message
                    // box close leads to ResetEventObj.
                    ManagerSave.Flags.RefreshMixtableFlags(null);
                    break;
            }

            if (_event.Kind == E_EventKind.Skill)
            {
                ResetEventObj();
            }
            else if (DynamicEvent == false)
            {
                MessageBox.ShowMessage(_title, _msg, ResetEventObj);
            }
            else
            {
                MessageBox.ShowMessage(string.Empty, _msg);
            }

            _processingAction = false;
        });

        enabled = false;
    }

    /// <summary>
    /// Re-enables the component, refreshes event flags so the manager can update every event
    /// object, and runs any DynamicCallback. It does not clear _processingAction, which its callers
    /// do.
    /// </summary>
    private void ResetEventObj()
    {
        enabled = true;
		if ( EventSceneSystem )
		{
            ManagerSave.Flags.RefreshEventFlags(() =>
            {
                EManager.UpdateEventObjs();
            });
		}
        if (DynamicCallback != null)
        {
            DynamicCallback();
        }
    }

    /// <summary>
    /// Unlike ResetEventObj, this clears the busy flag and re-shows this object's hint, but only
    /// inside the flag refresh callback and only when EventSceneSystem is on.
    /// </summary>
    private void RefreshEventFlagAndEndEvent()
    {
        enabled = true;
        if (EventSceneSystem)
        {
            ManagerSave.Flags.RefreshEventFlags(() =>
            {
                EManager.UpdateEventObjs();
                _processingAction = false;

                ProcessBubbleHint(true);

            });
        }
        
    }

    /// <summary>
    /// Activating re-runs Start so a new input field is built. Deactivating plays smoke, destroys
    /// the field and the hint and name objects it created, then hides the object. Deactivating an
    /// object that is already inactive does nothing.
    /// </summary>
    public void SetActive(bool _active)
    {
        if (_active)
        {
            this.gameObject.SetActive(true);
            DoStart();
        }
        else
        {
            if (this.gameObject.activeSelf == false)
            {
                return;
            }

            ShowSmokeVfx();

            if (InputField != null)
            {
                Destroy(InputField.gameObject);
            }
            if (_talkhint != null)
            {
                Destroy(_talkhint);
            }
            if (_eventgethint != null)
            {
                Destroy(_eventgethint);
            }
            if (_eventreporthint != null)
            {
                Destroy(_eventreporthint);
            }
            if (_eventlockhint != null)
            {
                Destroy(_eventlockhint);
            }
            if (_NPCName != null)
            {
                Destroy(_NPCName);
            }
            if (_eventlockdonehint != null)
            {
                Destroy(_eventlockdonehint);
            }            
            this.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// No smoke plays when there is no manager or while EManager.Initialize is true. Only objects
    /// removed after setup show the effect.
    /// </summary>
    public void ShowSmokeVfx()
    {
        if (EManager == null || EManager.Initialize == true)
        {
            return;
        }

        Singleton<VisualEffectSingleton>.Instance.Play("VFX_Smoke01", MyTransform.position, Vector3.zero, true, 0);
    }

    #region _talkhint


    /// <summary>
    /// Hint objects are created lazily under EventInput by ProcessTalkHint. Each one is a separate
    /// prefab instance.
    /// </summary>
    private GameObject _talkhint = null;

    private GameObject _NPCName = null;

    private GameObject _eventgethint = null;

    private GameObject _eventreporthint = null;

    private GameObject _eventlockhint = null;

    private GameObject _eventlockdonehint = null;

    private GameObject _eventmapbattle = null;    

    /// <summary>
    /// Creates any hint objects that do not exist yet, then sets all of them to _active. When
    /// active, it positions them: the name bubble at the hint point and the icons 0.1 above it.
    /// ProcessBubbleHint then narrows the set to the one icon that fits the event.
    /// </summary>
    private void ProcessTalkHint(bool _active)
    {
        if (EventInput == null)
        {
            return;
        }

        if (_talkhint == null)
        {
            GameObject _talkhintobj = Resources.Load<GameObject>("prefab/tsEventHintTalk");
            _talkhint = NGUITools.AddChild(EventInput, _talkhintobj);
        }

        if (_eventgethint == null)
        {
            GameObject _eventgethintobj = Resources.Load<GameObject>("prefab/tsEventGetHint");
            _eventgethint = NGUITools.AddChild(EventInput, _eventgethintobj);
        }

        if (_eventreporthint == null)
        {
            GameObject _eventreporthintobj = Resources.Load<GameObject>("prefab/tsEventReportHint");
            _eventreporthint = NGUITools.AddChild(EventInput, _eventreporthintobj);
        }

        if (_eventlockhint == null)
        {
            GameObject _eventlockhintobj = Resources.Load<GameObject>("prefab/tsEventLockHint");
            _eventlockhint = NGUITools.AddChild(EventInput, _eventlockhintobj);
        }

        if (_eventlockdonehint == null)
        {
            GameObject _eventlockdonehintobj = Resources.Load<GameObject>("prefab/tsEventLockDoneHint");
            _eventlockdonehint = NGUITools.AddChild(EventInput, _eventlockdonehintobj);
        }

        if (_eventmapbattle == null)
        {
            GameObject _eventdaily = Resources.Load<GameObject>("prefab/tsEventMapBattleHint");
            _eventmapbattle = NGUITools.AddChild(EventInput, _eventdaily);           
        }

        // The name bubble is created only when NpcName is non-empty, and its label is set once at
        // creation.
        if (!NpcName.Equals(string.Empty) && _NPCName == null)
        {
            GameObject _bubbleNameobj = Resources.Load<GameObject>("prefab/BubbleName");
            _NPCName = NGUITools.AddChild(EventInput, _bubbleNameobj);
            UILabel _namelabel = _NPCName.GetComponentInChildren<UILabel>();
            if (_namelabel)
            {
                _namelabel.text = NpcName;
            }
        }


        if (_talkhint.activeSelf != _active)
        {
            _talkhint.SetActive(_active);
        }

        if (_eventgethint.activeSelf != _active)
        {
            _eventgethint.SetActive(_active);
        }

        if (_eventreporthint.activeSelf != _active)
        {
            _eventreporthint.SetActive(_active);
        }

        if (_eventlockhint.activeSelf != _active)
        {
            _eventlockhint.SetActive(_active);
        }

        if (_eventlockdonehint.activeSelf != _active)
        {
            _eventlockdonehint.SetActive(_active);
        }
        if (_eventmapbattle.activeSelf != _active)
        {
            _eventmapbattle.SetActive(_active);
        }
        if (_NPCName && _NPCName.activeSelf != _active)
        {
            _NPCName.SetActive(_active);
        }

        if (_active)
        {
            // 位置計算
            Vector3 newpos = CalDisplayHintPosition();
            if ( _NPCName)
            _NPCName.transform.position = newpos;

            newpos.y += 0.1f;
            _talkhint.transform.position = newpos;
            _eventgethint.transform.position = newpos;
            _eventreporthint.transform.position = newpos;
            _eventlockhint.transform.position = newpos;
            _eventlockdonehint.transform.position = newpos;
            _eventmapbattle.transform.position = newpos;

            ProcessBubbleHint(_active);
        }
    }


    /// <summary>
    /// Chooses one icon by event state, in this priority: finished lock, lock, activity battle,
    /// mission get, reciprocation report, then plain talk. For the first five kinds, inactive calls
    /// hide every hint including the name. The final talk branch ignores _active and shows the talk
    /// icon only when slot 0 is nonzero.
    /// </summary>
    public void ProcessBubbleHint(bool _active)
    {
        if (!gameObject.activeSelf)
            return;

        baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
        if (_event.ID != 0)
        {
            // Lock status "2" wins when mission step 2 is reached or the event's precondition
            // holds.
            if (_event.LockEventStatus.Equals("2") && (EventHelper.CheckMissionStep(_event.MarkFinishedMissionID, 2) || EventHelper.CheckEventPreCondition(_event)))
            {
                if (_active)
                {
                    UIHelper.SetActive(_talkhint, false);
                    UIHelper.SetActive(_eventreporthint, false);
                    UIHelper.SetActive(_eventlockhint, false);
                    UIHelper.SetActive(_eventgethint, false);
                    UIHelper.SetActive(_eventmapbattle, false);
                    UIHelper.SetActive(_eventlockdonehint, _active);                    
                }
                else
                {
                    ResetAllHint();
                }
            }
            else if (_event.Kind == E_EventKind.Battle && EventHelper.CheckEventPreCondition(_event) && !EventHelper.CheckEventHasDone(_event.ID) || _event.LockEventStatus.Equals("1"))
            {
                if (_active)
                {
                    UIHelper.SetActive(_talkhint, false);
                    UIHelper.SetActive(_eventreporthint, false);
                    UIHelper.SetActive(_eventlockhint, _active);
                    UIHelper.SetActive(_eventgethint, false);
                    UIHelper.SetActive(_eventmapbattle, false);
                    UIHelper.SetActive(_eventlockdonehint, false);
                }
                else
                {
                    ResetAllHint();
                }
            }
            else if (_event.Kind == E_EventKind.Activity)
            {
                if (_active)
                {
                    UIHelper.SetActive(_talkhint, false);
                    UIHelper.SetActive(_eventreporthint, false);
                    UIHelper.SetActive(_eventlockhint, false);
                    UIHelper.SetActive(_eventgethint, false);
                    UIHelper.SetActive(_eventmapbattle, _active);
                    UIHelper.SetActive(_eventlockdonehint, false);
                }
                else
                {
                    ResetAllHint();
                }
            }
            else if (_event.Kind == E_EventKind.MixMission || _event.Kind == E_EventKind.UpdateMissionStep)
            {
                if (_active)
                {
                    UIHelper.SetActive(_talkhint, false);
                    UIHelper.SetActive(_eventreporthint, false);
                    UIHelper.SetActive(_eventlockhint, false);
                    UIHelper.SetActive(_eventgethint, _active);
                    UIHelper.SetActive(_eventmapbattle, false);
                    UIHelper.SetActive(_eventlockdonehint, false);
                }
                else
                {
                    ResetAllHint();
                }
            }
            else if (_event.Kind == E_EventKind.Reciprocation)
            {
                if (_active)
                {
                    UIHelper.SetActive(_talkhint, false);
                    UIHelper.SetActive(_eventreporthint, _active);
                    UIHelper.SetActive(_eventlockhint, false);
                    UIHelper.SetActive(_eventgethint, false);
                    UIHelper.SetActive(_eventmapbattle, false);
                    UIHelper.SetActive(_eventlockdonehint, false);
                }
                else
                {
                    ResetAllHint();
                }
            }
            else
            {
                UIHelper.SetActive(_talkhint, _event.ConversationID[0] > 0);
                UIHelper.SetActive(_eventreporthint, false);
                UIHelper.SetActive(_eventlockhint, false);
                UIHelper.SetActive(_eventgethint, false);
                UIHelper.SetActive(_eventmapbattle, false);
                UIHelper.SetActive(_eventlockdonehint, false);
            }
        }
    }

    /// <summary>
    /// Assumes ProcessTalkHint has already created the hint objects. The name bubble is the only
    /// one that is null-checked.
    /// </summary>
    private void ResetAllHint()
    {
        _talkhint.SetActive(false);
        _eventreporthint.SetActive(false);
        _eventlockhint.SetActive(false);
        _eventgethint.SetActive(false);
        _eventmapbattle.SetActive(false);
        if (_NPCName)
            _NPCName.SetActive(false);
        _eventlockdonehint.SetActive(false);
    }


    #endregion


    #region _talk
    /// <summary>
    /// Does nothing until GetRandomBubbleTalkData has created the bubble.
    /// _processingrandombubbletalk always mirrors the visibility set here.
    /// </summary>
    private void ProcessBubbleTalk(bool _active)
    {
        if (_BubbleTalk == null)
        {
            return;
        }

        _BubbleTalk.SetActive(_active);

        _processingrandombubbletalk = _active;

        if (_active)
        {
            // 位置計算
            Vector3 newpos = CalDisplayHintPosition();
            _BubbleTalk.transform.position = newpos;
        }
    }

    /// <summary>
    /// 随机一条泡泡说话
    /// </summary>
    private void GetRandomBubbleTalkData()
    {
        // The bubble and its label are created on first use. Random conversations use the integer
        // Random.Range, whose upper bound is excluded, so a Count of 3 picks index 0, 1 or 2.
        // Other conversations always show the first line.
        if (_BubbleTalk == null)
        {
            GameObject _bubbleTalkobj = Resources.Load<GameObject>("prefab/BubbleTalk");
            _BubbleTalk = NGUITools.AddChild(EventInput, _bubbleTalkobj);
        }

        if (RandomBubbleTalkLabel == null)
        {
            RandomBubbleTalkLabel = _BubbleTalk.GetComponentInChildren<UILabel>();
        }


        if (RandomBubbleTalkLabel == null)
        {
            return;
        }

        baseTalk talk;

        if(_RandomBubbletalkData.IsRandomType)
        {
            // For RandomCount
            int _randomcount = _RandomBubbletalkData.Talks.Count;
            talk = _RandomBubbletalkData.Talks[UnityEngine.Random.Range(0, _randomcount)];
        }
        else
        {
            talk = _RandomBubbletalkData.Talks[0];
        }
        

        RandomBubbleTalkLabel.text = talk.Text;
    }

    private void ProcessCompleteTalk()
    {
        // Plays the completion conversation and holds _talking until CallBattle clears it. Zero
        // means there is no conversation to play.
        if (_completeTalk == 0)
            return;

        _talking = true;
        baseConversation _talk = ManagerData.GameData.GetConversation(_completeTalk);
        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
        if (panel != null)
        {
            panel.Play(_talk, CallBattle, MyTransform, CharacterId);
        }
    }

    /// <summary>
    /// Runs the callback immediately when there is no report talk. Otherwise the callback fires
    /// when the talk panel finishes.
    /// </summary>
    private void DoReportCompleteTalk(System.Action _callback)
    {
        if (_reportcompleteTalk == 0)
        {                 
            _callback();
            return;
        }

        _talking = true;
        baseConversation _talk = ManagerData.GameData.GetConversation(_reportcompleteTalk);
        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
        if (panel != null)
        {
            panel.Play(_talk, _callback, MyTransform, CharacterId);
        }


    }
    #endregion

    /// <summary>
    /// With a pending reward, a RewardPanel opens first, and its close clears the reward, refreshes
    /// mission flags and then ends the event. Without one, these happen at once. Either way a
    /// stored reciprocation id triggers the map-open hint and is then cleared. The Idle animation
    /// starts right away.
    /// </summary>
    private void ResetEventPorcessing()
    {

        if (tempRewardData != null)
        {
            RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
            panel.Refresh(tempRewardData, () => {
                tempRewardData = null;
                ManagerSave.Flags.RefreshMissionFlags(RefreshEventFlagAndEndEvent);

                if (ReciprocationMisssionID != 0)
                {
                    Util.EventHelper.CheckMapOpenAndShowHint(ReciprocationMisssionID);
                    ReciprocationMisssionID = 0;
                }
            });
        }
        else
        {
            ManagerSave.Flags.RefreshMissionFlags(RefreshEventFlagAndEndEvent);

            if (ReciprocationMisssionID != 0)
            {
                Util.EventHelper.CheckMapOpenAndShowHint(ReciprocationMisssionID);
                ReciprocationMisssionID = 0;
            }
        }

        if (SKAnim != null)
        {
            SKAnim.PlayAnim("Idle", 1f, true);
        }

    }


    /// <summary>
    /// Hints and the field collider follow range and state. If the main character's x is within 11
    /// units and no action or bubble is running, the collider is refit, hints show and the collider
    /// is enabled. For example, x 5 against x 14 is in range, and x 17 is out.
    /// </summary>
    private void ProcessInputField()
    {
        if (!enabled)
        {
            ProcessTalkHint(false);
            return;
        }

        if (MainChar == null)
        {
            return;
        }

        if (!IsMisssionEventObj)
        {
            return;
        }

        if (InputField == null)
        {
            return;
        }
        if (InputField.GetComponent<Collider>() == null)
        {
            return;
        }

        float _distance = MainChar.transform.position.x - MyTransform.position.x;
        if (Mathf.Abs(_distance) < 11f && !_processingAction && !_processingrandombubbletalk)
        {
            CalMeshColliderBound();

            ProcessTalkHint(true);

            InputField.GetComponent<Collider>().enabled = true;
        }
        else
        {
            ProcessTalkHint(false);
            // Out of range, the collider stays enabled only while a random bubble is showing.
            if (_processingrandombubbletalk)
            {
                InputField.GetComponent<Collider>().enabled = true;
            }
            else
            {
                InputField.GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Stores the main character's follow offset, then flips x scales so the two face each other.
    /// When the character is to the left, this object gets negative scale if IsReverse and positive
    /// otherwise, and the character is set positive. The other side mirrors this.
    /// </summary>
    private void ProcessEventObjFace()
    {
        if (MainChar == null)
        {
            return;
        }

        if (mSourceLoader == null)
        {
            return;
        }


        if (MainChar)
        {
			MainChar.FollowOffsetX = MainChar.transform.position.x - MainChar._Target.position.x;
        }

        float _distance = MainChar.transform.position.x - MyTransform.position.x;
        if (_distance < 0)
        {
            if (mSourceLoader.IsReverse)
            {
                MyTransform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1f, transform.localScale.y, transform.localScale.z);
            }
            else
            {
                MyTransform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * +1f, transform.localScale.y, transform.localScale.z);
            }
            
            MainChar.transform.localScale = new Vector3(Mathf.Abs(MainChar.transform.localScale.x) * +1f, MainChar.transform.localScale.y, MainChar.transform.localScale.z);
        }
        else
        {
            if (mSourceLoader.IsReverse)
            {
                MyTransform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * +1f, transform.localScale.y, transform.localScale.z);
            }
            else
            {
                MyTransform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1f, transform.localScale.y, transform.localScale.z);
            }

            MainChar.transform.localScale = new Vector3(Mathf.Abs(MainChar.transform.localScale.x) * -1f, MainChar.transform.localScale.y, MainChar.transform.localScale.z);
        }
    }

    /// <summary>
    /// Returns true to block the event and shows a tips box. Type 0 also rejects a character gift
    /// the player already owns. Any type rejects an equip gift when equips fill EquipSlot, and that
    /// message replaces the character one if both apply.
    /// </summary>
    private bool CheckBackPackLimit(baseEvent _event, int type = 0)
    {
        bool returnValue = false;
        string _msg = string.Empty;
        if(type == 0 && _event.Gift.GiftKind == E_OwnerKind.Character && ManagerSave.Player.Characters.FindIndex(x => x.DataID.Equals(_event.Gift.GiftID)) >= 0 )
        {
            _msg = LocalizeManager.Instance.GetMessage("Already_Own_Char");
            returnValue = true;
        }
        if (_event.Gift.GiftKind == E_OwnerKind.Equip && ManagerSave.Player.Equips.Count >= ManagerSave.Player.EquipSlot)
        {
            _msg = LocalizeManager.Instance.GetMessage("BackBag_Equips_Full");
            returnValue = true;
        }
        if (returnValue)
        {
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips, _msg, null);
        }

        return returnValue;
    }

    /// <summary>
    /// Positive when the main camera is to the right of this object.
    /// </summary>
    public float GetMainCameraDistX()
    {
        float _distance = Camera.main.transform.position.x - MyTransform.position.x;

        return _distance;
    }

	/// <summary>
	/// Positive when the main camera is above this object.
	/// </summary>
	public float GetMainCameraDistY()
	{
		float _distance = Camera.main.transform.position.y - MyTransform.position.y;

		return _distance;
	}

    /// <summary>
    /// 位置优先级
    ///     -> 1. 活动
    ///     -> 2. 委托
    ///     -> 3. 互惠
    /// </summary>
    public int GetHintKind()
    {
        // Returns the hint code: 0 activity, 1 mission get or step update, 2 reciprocation, 3
        // battle or lock "1", 4 finished lock. It returns -1 when inactive or for other kinds.
        // Unlike ProcessBubbleHint, any Battle event counts as 3 whatever its precondition.
        int _hintkind = -1;

        if (!gameObject.activeSelf)
            return _hintkind;

        baseEvent _event = ManagerData.GameData.GetEvent(int.Parse(EventIDs[CurEventIndex]));
        if (_event.ID != 0)
        {
            if (_event.LockEventStatus.Equals("2") && (EventHelper.CheckMissionStep(_event.MarkFinishedMissionID, 2) || EventHelper.CheckEventPreCondition(_event)))
            {
                _hintkind = 4;
            }
            else if (_event.Kind == E_EventKind.Battle || _event.LockEventStatus.Equals("1"))
            {
                _hintkind = 3;
            }
            else if (_event.Kind == E_EventKind.Activity)
            {
                _hintkind = 0;
            }
            else if (_event.Kind == E_EventKind.MixMission || _event.Kind == E_EventKind.UpdateMissionStep)
            {
                _hintkind = 1;
            }
            else if (_event.Kind == E_EventKind.Reciprocation)
            {
                _hintkind = 2;
            }
        }
        
        return _hintkind;
    }

    #endregion
    
    /// <summary>
    /// Without a little game, the mission step updates directly. Otherwise the game panel opens
    /// only if the linked skill is enabled and of kind AddFunction, and the three handlers carry
    /// the flow.
    /// </summary>
    private void ProcessProgressUpdate(baseEvent inEvent)
    {
        if(inEvent.LittleGameId == 0)
        {
            UpdateMissionStep(inEvent);
        }
        else
        {
            TempEvent = inEvent;
            baseSkill tempLittleGameSkill = ManagerData.GameData.GetSkill(TempEvent.LittleGameId);
            if(tempLittleGameSkill.Enable && tempLittleGameSkill.SkillKind == E_SkillKind.AddFunction)
            {
                LittleGamePanel littleGamePanel = CanvasControl.Instance.ShowPanel<LittleGamePanel>("UGuiPrefabs/LittleGameUI/LittleGamePanel");
                if (littleGamePanel != null)
                {
                    littleGamePanel.PlayGame(tempLittleGameSkill, ProcessLittleGameStart, ProcessLittleGameEnd, ProcessLittleGameReturn);
                }
            }
        }
    }

    private void ProcessLittleGameStart()
    {

    }

    /// <summary>
    /// Only the result is kept. The second argument is not stored.
    /// </summary>
    private void ProcessLittleGameEnd(eLittleGameResult inReuslt, int inValue)
    {
        GameResult = inReuslt;
    }

    /// <summary>
    /// On Perfect, conversation slot 1 plays and then the mission step is sent to the server. On
    /// any other result, any pending reward is dropped, and slot 4 plays, if enabled, before
    /// ResetEventPorcessing ends the event without a server update.
    /// </summary>
    private void ProcessLittleGameReturn()
    {
        if(GameResult == eLittleGameResult.Perfect)
        {
            baseConversation _talk = ManagerData.GameData.GetConversation(TempEvent.ConversationID[1]);
            TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
            if (panel != null)
            {
                panel.Play(_talk, () => {
                    UpdateMissionStep(TempEvent);
                }, MyTransform, CharacterId);
            }
        }
        else
        {
            tempRewardData = null;
            baseConversation _talk = ManagerData.GameData.GetConversation(TempEvent.ConversationID[4]);
            if(_talk.Enable)
            {
                TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>("UGuiPrefabs/TalkPanel");
                if (panel != null)
                {
                    panel.Play(_talk, () => {
                        ResetEventPorcessing();
                    }, MyTransform, CharacterId);
                }
            }
            else
            {
                ResetEventPorcessing();
            }
        }
    }

    /// <summary>
    /// Draws a white sphere of radius 0.2 at the object's position in the Scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 _pos = this.transform.position;

        Gizmos.color = Color.white;
        Gizmos.DrawSphere(_pos, 0.2f);
    }
}
