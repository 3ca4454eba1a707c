/*
 * Drives the main base screen: two rooms reached through a snapping scroll view, the team shown in
 * them, feature buttons guarded by system-lock checks, a Socket.IO chat channel, and a check for a
 * visiting friend. Awake publishes the static Instance and makes sure a Canvas and
 * GraphicRaycaster exist. Start relies on CanvasControl.Instance and the saved player data to sort
 * toys, fill the team, ask the server who is visiting and build the friend message board icon. A
 * room switch runs in three steps: OnDrageStart hides the dock, OnRelease records the target page,
 * and OnLearpComplete commits Room and shows the dock again. Visiting friend ids are kept in
 * PlayerPrefs with an expiry time, so a friend whose visit flag is nonzero is added only once per
 * cache period.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using UnityEngine.UI;
using Util;
using DG.Tweening;
using BestHTTP.SocketIO;
using BestHTTP.WebSocket;

namespace UGui
{
	/// <summary>
	/// 主遊戲基礎介面的面板
	/// </summary>
	public class MainGameBasePanel : MonoBehaviour
	{
		/// <summary>
		/// instance
		/// </summary>
		public static MainGameBasePanel Instance;

		/// <summary>
		/// 玩偶物件管理
		/// </summary>
		public ToyPlaceManager ToyPlaceManager;

		/// <summary>
		/// 隊員編成
		/// </summary>
		public TeamMembers TeamMembers;
		/// <summary>
		/// 主要捲動
		/// </summary>
		public ScrollSnap Scorll;

		/// <summary>
		/// 滾動 ScrollRect
		/// </summary>
		public ScrollRect ScrollRect;
		/// <summary>
		/// 插座裝飾物件 左
		/// </summary>
		public GameObject LeftRoom;

		/// <summary>
		/// 插座裝飾物件 右
		/// </summary>
		public GameObject RightRoom;

		/// <summary>
		/// 相簿按鈕
		/// </summary>
		public Button AlbumButton;

		/// <summary>
		/// 活動UI
		/// </summary>
		public RaidEventEntryUI RaidEventEntryUi;

		/// <summary>
		/// 調配鎖定
		/// </summary>
		public ZalviMex.EventLockerUI MixItemLocker;
		/// <summary>
		/// 改造鎖定
		/// </summary>
		public ZalviMex.EventLockerUI EquipReformLocker;

		/// <summary>
		/// 裝飾管理
		/// </summary>
		public DecorationManager DecorationManager;

		/// <summary>
		/// 免費抽獎提醒
		/// </summary>
		public GameObject FreeGachaNotify;

		/// <summary>
		/// Gets the canvas.
		/// </summary>
		/// <value>The canvas.</value>
		public Canvas Canvas { get; protected set; }

		/// <summary>
		/// Gets the ray caster.
		/// </summary>
		/// <value>The ray caster.</value>
		public GraphicRaycaster RayCaster { get; protected set; }

		/// <summary>
		/// Gets the ToRoom.
		/// </summary>
		/// <value>The ToRoom.</value>
		public EBaseRoom ToRoom { get; protected set; }

		/// <summary>
		/// Gets the Room.
		/// </summary>
		/// <value>The Room.</value>
		public EBaseRoom Room { get; protected set; }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="UGui.MainGameBasePanel"/> room switching.
		/// </summary>
		/// <value><c>true</c> if room switching; otherwise, <c>false</c>.</value>
		public bool RoomSwitching { get; protected set; }

		/// <summary>
		/// Gets the album new count.
		/// </summary>
		/// <value>The album new count.</value>
		public int AlbumNewCount { get; protected set; }

		/// <summary>
		/// 免費抽獎倒數 timestamp
		/// </summary>
		float ftimestamp;
		/// <summary>
		/// 鎖定標示圖片
		/// </summary>
		public Image LockImage;
		/// <summary>
		/// 測試時間間隔
		/// </summary>
		public bool bCanSyncServer = true;
		/// <summary>
		/// Update counts ftimestamp up to this many seconds only while bCanSyncServer is false;
		/// otherwise it resets the count and calls OnTicketRenew.
		/// </summary>
		public float SyncTimeGap = 60;

		SocketManager manager;
		/// <summary>
		/// Set to true right after manager.Open() in SocketOpen, not when the Connect event
		/// arrives, so it marks an opened socket rather than a confirmed connection.
		/// </summary>
		bool bSocketConnected = false;//交換機是否連線中
		public MainGameRemind Chocoremind;
		WebSocket websocket;

		/// <summary>
		/// PlayerPrefs key under which the ids of already shown visiting friends are cached by
		/// GetWhoComing.
		/// </summary>
		public static string strWhoComingPref = "WhoComing";
		public FriendMessageBoardIconPanel FriendMessageBoardIconPref;
		/// <summary>
		/// Either found among this panel's children or instantiated from FriendMessageBoardIconPref
		/// in CreateFriendMsgBoard.
		/// </summary>
		private FriendMessageBoardIconPanel FriendMessageBoardIcon;
		public Image NewNotifyImage;
		public Text NewNotifyText;
		/// <summary>
		/// Reset to empty before each who-is-visiting request and filled only when the server reply
		/// carries a visit id.
		/// </summary>
		public string FriendComingId { get; protected set; }

		/// <summary>
		/// UnityEngine.MonoBehaviour.OnDestroy ()
		/// </summary>
		void OnDestroy ()
		{
			// Clears the static reference so code using Instance does not reach a destroyed panel.
			Instance = null;
		}
		
		/// <summary>
		/// UnityEngine.MonoBehaviour.Awake ()
		/// </summary>
		void Awake ()
		{
			// Assigned in Awake so other objects can already use Instance in their own Start.
			Instance = this;
			// Both rooms start at Left, which is scroll page 0; a switch only changes Room once
			// OnLearpComplete runs.
			this.ToRoom = EBaseRoom.Left;
			this.Room = EBaseRoom.Left;
			// Start writes to Canvas and RayCaster without null checks, so each is reused if
			// present and added otherwise.
			if (this.Canvas == null) {
				this.Canvas = GetComponent<Canvas> ();
				
				if (this.Canvas == null) {
					this.Canvas = gameObject.AddComponent<Canvas> ();
				}
			}
			
			if (this.RayCaster == null) {
				this.RayCaster = GetComponent<GraphicRaycaster> ();
				
				if (this.RayCaster == null) {
					this.RayCaster = gameObject.AddComponent<GraphicRaycaster> ();
				}
			}

			this.gameObject.SetActive (true);
		}

		/// <summary>
		/// UnityEngine.MonoBehaviour.Start ()
		/// </summary>
		void Start ()
		{
			// Overrides sorting on this canvas, copies the sorting layer of the root CanvasControl
			// canvas and uses order 0; Resort then orders the toys against this canvas.
			this.Canvas.overrideSorting = true;
			this.Canvas.sortingLayerID = CanvasControl.Instance.Canvas.sortingLayerID;
			this.Canvas.sortingOrder = 0;

			this.ToyPlaceManager.RefrershAll();
			this.ToyPlaceManager.Resort( this.Canvas );

			this.SetTeamMembers (ManagerSave.Player.PlayerTeams.CurrentTeam.members);

			this.RoomSwitching = false;
			
			// Both rooms are activated at start; ShowInteractiveRoom can enable the right room
			// again later.
			UIHelper.SetActive (this.LeftRoom, true);
			UIHelper.SetActive (this.RightRoom, true);
			ZalviMex.AlbumHelper.RefreshAlbumNew();
			// The reply arrives asynchronously, so a visiting friend may be added to the team
			// after Start has returned.
			GetWhoComing();
			CreateFriendMsgBoard();
		}

		void CreateFriendMsgBoard()
		{
			// Looks for an icon already placed in this panel's hierarchy first; the prefab is
			// instantiated only when none is found, and if there is no prefab either, an error is
			// logged and nothing is refreshed.
			FriendMessageBoardIcon = GetComponentInChildren<FriendMessageBoardIconPanel>();
			if (FriendMessageBoardIcon == null)
			{
				if (FriendMessageBoardIconPref != null)
					FriendMessageBoardIcon = Instantiate(FriendMessageBoardIconPref);
				if (FriendMessageBoardIcon == null)
				{
					Debug.LogError("FriendMessageBoardIcon not found. Please set FriendMessageBoardIconPref");
					return;
				}
				// Placed next to the album button; passing false keeps the prefab's local layout
				// instead of its world position.
				FriendMessageBoardIcon.transform.SetParent(this.AlbumButton.transform.parent,false);
				UIHelper.SetActive(FriendMessageBoardIcon, true);
			}

			if (FriendMessageBoardIcon != null)
			{
				// An empty id is the player's own board.
				FriendMessageBoardIcon.Refresh(string.Empty, ManagerSave.Player.PlayerName, ManagerSave.Player.FindCharacter(ManagerSave.Player.SupportId));
			}	 
		}

		/// <summary>
		/// Records the DataID held in each slot, rebuilds the team from the given ids, then moves
		/// back to DefaultPosition only the slots whose character changed. Example: old slots
		/// [5,7], new ids [5,9]: slot 0 keeps its position and slot 1 is reset.
		/// </summary>
		public void SetTeamMembers( List<int> inTeam )
		{
			List<int> charaIDs = new List<int>();
			if( this.TeamMembers.Members != null )
			{
				for( int i = 0 ; i < this.TeamMembers.Members.Count ; i++ )
				{
					PetInBase pet = this.TeamMembers.Members[i];
					int dataID = pet.Character.DataID;
					charaIDs.Add (dataID);
				}
			}
			
			List<unitCharacter> team = new List<unitCharacter>();
			for( int i = 0 ; i < inTeam.Count ; i++)
			{
				unitCharacter character = ManagerSave.Player.FindCharacter(inTeam[i]);
				// Ids with no character in the save data, or with DataID 0, are skipped, so the
				// team can be shorter than inTeam.
				if( character != null && character.DataID != 0)
				{
					team.Add(character);
				}
			}
			this.TeamMembers.SetTeamMembers(team);
			for( int i = 0 ; i < this.TeamMembers.Members.Count ; i++ )
			{
				PetInBase pet = this.TeamMembers.Members[i];
				int dataID = pet.Character.DataID;
				// Slots beyond the old member count have no recorded id, so they keep whatever
				// position TeamMembers.SetTeamMembers gave them.
				if( charaIDs.Count > i && charaIDs[i] != dataID )
				{
					pet.SetPosition( this.TeamMembers.DefaultPosition );
				}
			}
		}

		/// <summary>
		/// 捲動動作已經完成
		/// </summary>
		public void OnLearpComplete()
		{
			// Called when the snap finishes: the dock is shown for the target room, Room is
			// committed from ToRoom and RoomSwitching is cleared.
			DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel> ();
			if (dockPanel != null) {
				dockPanel.ShowDock (this.ToRoom);
			}
			this.Room = this.ToRoom;
			this.RoomSwitching = false;

			// The tutorial message name depends on the room just reached.
			string strMsg = this.Room == EBaseRoom.Right ? "TutorialRightRoomShow" : "TutorialLeftRoomShow";
			FrameworkManager.Instance.SendMessage (strMsg);

			TutorialManager frameworkManager = FrameworkManager.GetFramework<TutorialManager> ();
			// The Interactive tutorial starts only after MainPart2 is finished and only on
			// arriving in the right room.
			if (frameworkManager.IsTutorialFinished (E_TutorialFlag.MainPart2)
				&& this.Room == EBaseRoom.Right)
			{
				frameworkManager.StartTutorial (E_TutorialFlag.Interactive);
			}
		}
		
		/// <summary>
		/// 將要釋放
		/// </summary>
		/// <param name="inPage">I page.</param>
		public void OnRelease( int inPage )
		{
			// The page index is cast straight to the enum: page 0 is Left and page 1 is Right.
			this.ToRoom = ( EBaseRoom )inPage;
		}
		
		/// <summary>
		/// 開始拖曳
		/// </summary>
		public void OnDrageStart()
		{
			// Dragging hides the dock and marks a switch in progress until OnLearpComplete clears
			// it.
			DockPanel dockPanel = CanvasControl.Instance.FindPanel<DockPanel> ();
			if (dockPanel != null) {
				dockPanel.HideDock ();
			}
			this.RoomSwitching = true;
		}
		public void OnDragEnd()
		{

		}
		/// <summary>
		/// 按下所露娜之箱
		/// </summary>
		public void OnButtonCapsuleToyClicked()
		{
			UIAudioHelper.Play( eAudioType.Enter );
			ZalviMex.RecruitHelper.SendRecruitInfoRequestToServer();
		}

		/// <summary>
		/// 按下強化界面
		/// </summary>
		public void OnButtonEquipReformClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);
			SystemSwitchHelper.ShowEquipReformPanel();
		}

		/// <summary>
		/// 按下Recipe
		/// </summary>
		public void OnButtonRecipeClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			// A locked feature shows the lock message and returns before any panel opens; the
			// other feature buttons follow the same pattern.
			if (SystemSwitchHelper.IsLock (eSystemSwitchType.RecipeItem))
			{
				SystemSwitchHelper.ShowLockMessage();
				return;
			}
			CanvasControl.Instance.ShowPanel<RecipesPanel>("UGuiPrefabs/RecipesPanel", null);
		}

		/// <summary>
		/// 按下調合
		/// </summary>
		public void OnButtonMixClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			if ( SystemSwitchHelper.IsLock(eSystemSwitchType.MixItem) )
			{
				SystemSwitchHelper.ShowLockMessage();
				return;
			}
			// ShowPanel loads the panel from the given prefab path; the result is null-checked
			// before Refresh.
			MixItemPanel Panel = CanvasControl.Instance.ShowPanel<MixItemPanel> ("UGuiPrefabs/MixItemPanel", null);
			if( Panel != null )
			{
				Panel.Refresh();
			}
		}
		/// <summary>
		/// 按下公告版
		/// </summary>
		public void OnButtonBoardClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			MessageBoxHelper.ShowWorking();
		}
		/// <summary>
		/// 按下活動
		/// </summary>
		public void OnButtonBaseEventClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			if ( SystemSwitchHelper.IsLock(eSystemSwitchType.ActivityQuest) )
			{
				SystemSwitchHelper.ShowLockMessage();
				return;
			}
			BaseEventPanel Panel = CanvasControl.Instance.ShowPanel<BaseEventPanel> ("UGuiPrefabs/BaseEventPanel", null);
			Panel.Refresh();
		}
		/// <summary>
		/// 按下出戰
		/// </summary>
		public void OnButtonQuestClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			if (SystemSwitchHelper.IsLock (eSystemSwitchType.MainQuest))
			{
				SystemSwitchHelper.ShowLockMessage ();
				return;
			}
			BattleMenuNewPanel Panel = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel> ("UGuiPrefabs/BattleMenuNewPanel", null);
			Panel.Refresh ();
		}
		/// <summary>
		/// 按下商店
		/// </summary>
		public void OnButtonStoreClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			SystemSwitchHelper.ShowShopPanel (ShopPanel.EShopPage.Crystal);
		}
		/// <summary>
		/// 按下振翅探險
		/// </summary>
		public void OnButtonAdentureClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			if (SystemSwitchHelper.IsLock (eSystemSwitchType.TunTownMap))
			{
				SystemSwitchHelper.ShowLockMessage ();
				return;
			}
			MapPanelHelper.ShowMapPanel ();
		}

		/// <summary>
		/// 按下右边房间
		/// </summary>
		public void OnButtonToRightRoomClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			// Index 1 is the right room, matching EBaseRoom.Right; the snap's completion reaches
			// OnLearpComplete through OnRelease.
			this.Scorll.SnapToIndex(1);
		}
		/// <summary>
		/// 按下左边房间
		/// </summary>
		public void OnButtonToLeftRoomClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			this.Scorll.SnapToIndex (0);
		}

		/// <summary>
		/// Raises the button album clicked event.
		/// </summary>
		public void OnButtonAlbumClicked()
		{
			UIAudioHelper.Play (eAudioType.Enter);
			if ( SystemSwitchHelper.IsLock(eSystemSwitchType.Album) )
			{
				SystemSwitchHelper.ShowLockMessage();
				return;
			}
			AlbumPanel Panel = CanvasControl.Instance.ShowPanel<AlbumPanel> ( "UGuiPrefabs/AlbumPanel", null);
			// The album always opens on the character page.
			if( Panel != null)
				Panel.SetDefaultPage((int)AlbumPanel.eAlbumPage.Character);
		}


		void Update()
		{
			// Counting happens only while bCanSyncServer is false and the gap has not elapsed; in
			// every other case the flag is set, the count resets and OnTicketRenew runs, so with
			// the flag true this branch runs every frame.
			if (!bCanSyncServer && ftimestamp < SyncTimeGap) {
				ftimestamp += Time.deltaTime;
			} else {
				bCanSyncServer = true;
				ftimestamp = 0;
				OnTicketRenew ();
			}
		}

		/// <summary>
		/// The red badge is shown only when inCount &gt; 0, but the text is updated even for 0.
		/// </summary>
		public void RefreshAlbumNew(int inCount)
		{
			AlbumNewCount = inCount;
			// 啟用紅色通知
			UIHelper.SetActive(NewNotifyImage, inCount > 0);
			UIHelper.SetText(NewNotifyText, inCount.ToString());
		}

        public void OnSocketButtonClicked()
        {
            // Acts as a toggle: closes the manager when marked connected, otherwise registers
            // handlers and opens it.
            if (bSocketConnected)
            {
                manager.Close();
                bSocketConnected = false;
            }
            else 
            {
                SocketOpen();
            }
        }

        void SocketOpen()
        {
            // Handlers are attached before Open so the Connect and Error events from the opening
            // handshake are caught.
            manager.Socket.On(SocketIOEventTypes.Connect, OnServerConnect);
            manager.Socket.On(SocketIOEventTypes.Disconnect, OnServerDisconnect);
            manager.Socket.On(SocketIOEventTypes.Error, OnError);
            manager.Socket.On("reconnect", OnReconnect);
            manager.Socket.On("reconnecting", OnReconnecting);
            manager.Socket.On("reconnect_attempt", OnReconnectAttempt);
            manager.Socket.On("reconnect_failed", OnReconnectFailed);

            manager.Socket.On("cmd", OnCommandMessage);

            manager.Open();
            bSocketConnected = true;
        }

        /// <summary>
        /// 發送聊天訊息
        /// </summary>
        public void SendChatMessage()
        {
            if (bSocketConnected)
            {
                // Sends a "cmd" event whose payload is {fun: "loudlyPublic", args: {message:
                // text}}; nothing is sent while not marked connected.
                MessageBox.ShowInputMessage("聊天訊息", "請輸入聊天訊息", result => 
                {
                    //如果輸入為空不處理
                    if (string.IsNullOrEmpty(result)) return;
                    var arg = new Dictionary<string, object>();
                    arg.Add("fun", "loudlyPublic");
                    var sub = new Dictionary<string, object>();
                    sub.Add("message", result);
                    arg.Add("args", sub);
                    manager.Socket.Emit("cmd", SendMessageCallback, arg);
                });
            }
        }

		/// <summary>
		/// Acknowledgement callback for the chat emit; it only logs.
		/// </summary>
		void SendMessageCallback(Socket socket, Packet packet, params object[] args)
		{
			Debug.Log("ChatMessageCallback !! ");
		}

        void OnCommandMessage(Socket socket, Packet packet, params object[] args) 
        {
            // Treats the first argument as a dictionary; a "player_broadcast" command shows its
            // message through Chocoremind, and any other command is only logged.
            var mess = args[0] as Dictionary<string,object>;
            if (mess.ContainsKey("fun") && mess["fun"].Equals("player_broadcast"))
            {
                Chocoremind.ShowRemind(mess["message"].ToString());
                Debug.Log("player_broadcast : " + mess["message"]);
            }
            else
                Debug.Log("OnCommandMessage : " + mess.ToString());
        }

        void OnServerConnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Connected");
        }

        void OnServerDisconnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Disconnected");
        }

        void OnError(Socket socket, Packet packet, params object[] args)
        {
            // With no arguments there is no Error object, so the raw packet payload is logged
            // instead.
            if (args == null)
            {
                Debug.LogWarning(packet.Payload);
                return;
            }
            // User errors come from exceptions in local event handlers and Internal errors from
            // the client library; any other code is reported as a server error.
            Error error = args[0] as Error;
            switch (error.Code)
            {
                case SocketIOErrors.User:
                    Debug.LogWarning("Exception in an event handler!");
                    break;
                case SocketIOErrors.Internal:
                    Debug.LogWarning("Internal error!");
                    break;
                default:
                    Debug.LogWarning("server error!");
                    break;
            }
        }

        void OnReconnect(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Reconnected");
        }

        void OnReconnecting(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("Reconnecting");
        }

        void OnReconnectAttempt(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("ReconnectAttempt");
        }

        void OnReconnectFailed(Socket socket, Packet packet, params object[] args)
        {
            Debug.Log("ReconnectFailed");
        }
        void OnWebSocketOpen(WebSocket webSocket)
        {
            Debug.Log("websocket open!!!!");
        }

        public void OnTicketRenew()
		{
		}

		/// <summary>
		/// The left room is ignored; for the right room, scrolling, the album button and the right
		/// room are enabled again, and Room is set directly without touching ToRoom or the dock.
		/// </summary>
		public void ShowInteractiveRoom( MainGameBasePanel.EBaseRoom inRoom )
		{
			if (inRoom == EBaseRoom.Left)
				return;
			UIHelper.SetEnable( this.Scorll, true );
			UIHelper.SetEnable( this.ScrollRect, true );
			UIHelper.SetInteractable( this.AlbumButton, true );
			UIHelper.SetActive( this.RightRoom, true );
			this.Room = inRoom;
		}

		/// <summary>
		/// The values equal the ScrollSnap page indices used by OnRelease and the room buttons.
		/// </summary>
		public enum EBaseRoom
		{
			/// <summary>
			/// 左
			/// </summary>
			Left = 0,

			/// <summary>
			/// 右
			/// </summary>
			Right = 1,
		}

		/// <summary>
		/// 取得來訪好友
		/// </summary>
		private void GetWhoComing()
		{
			// The visit check is skipped until the MainPart2 tutorial is finished.
			TutorialManager frameworkManager = FrameworkManager.GetFramework<TutorialManager> ();
			// 除非教學新手村末後
			if (!frameworkManager.IsTutorialFinished (E_TutorialFlag.MainPart2))
			{
				return;
			}
			// Cleared first so an id from an earlier visit does not remain when the reply has no
			// visitor.
			FriendComingId = string.Empty;
			ManagerConnect.Friend.WhoComing( (JSONObject _value) => {
				string strErrorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
				// A failed server check ends the callback before any visit data is read.
				if (!ManagerInfo.ServerCallbackCheck(strErrorMessage, _value, null))
					return;
				if (_value["visit"]["id"] != null)
				{
					FriendComingId = _value["visit"]["id"].str;
					// A visitor is added when the flag is 0 or the id is not in the current cache;
					// flag == 0 is also passed to AddFriendMember. Caching the id then keeps a
					// visitor with a nonzero flag from being added again until the cache expires.
					if (_value["visit"]["flag"].IntNum == 0
						|| !IsPlayerIdCahce(strWhoComingPref, FriendComingId))
					{
						TeamMembers.AddFriendMember(_value["visit"]["leader"].IntNum, _value["visit"]["name"].str, _value["visit"]["flag"].IntNum == 0, _value.GetIntValue("visit", "cosplay"));
						SetPlayerIdCahce(strWhoComingPref, FriendComingId);
					}
				}
			});
		}

		#region 頻率控制

		/// <summary>
		/// Linear search of the cached id list; an expired or missing cache has no "list" field and
		/// yields false.
		/// </summary>
		public bool IsPlayerIdCahce(string inKey,string inID)
		{
			JSONObject json = GetPlayerIdCahceList(inKey);
			if (json.HasField("list"))
			{
				JSONObject list = json["list"];
				for (int i=0;i<list.Count;i++)
				{
					if (list[i].str.Equals(inID)) return true; 
				}
			}
			return false;
		}

		/// <summary>
		/// Appends an id to the cache without duplicates and keeps the cache's original expiry
		/// time.
		/// </summary>
		public void SetPlayerIdCahce(string inKey, string inID)
		{
			List<string> ids = new List<string>();
			JSONObject json = GetPlayerIdCahceList(inKey);

			if (json.HasField("list"))
			{
				JSONObject list = json["list"];
				for (int i = 0; i < list.Count; i++)
				{
					ids.Add(list[i].str);
				}
				// A fresh object carrying only the old time is built, so the saved cache holds a
				// single "list" field.
				JSONObject obj = new JSONObject();
				obj.AddField("time", json["time"].str);
				json = obj;
			}
			if (!ids.Contains(inID)) 
			{
				ids.Add(inID);
			}
			JSONObject sub = new JSONObject(JSONObject.Type.ARRAY);
			foreach (string id in ids)
			{
				sub.Add(id);
			}
			json.AddField("list", sub);
			// Saved immediately so the cache survives a restart within its expiry period.
			PlayerPrefs.SetString(inKey, json.ToString());
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns the stored cache while its expiry time is still ahead; once now passes it, the
		/// key is deleted and a new object with a fresh expiry is returned. Example: expiry 10
		/// seconds ahead gives -10 and the cache is kept; 5 seconds past gives 5 and the cache is
		/// dropped.
		/// </summary>
		public JSONObject GetPlayerIdCahceList(string inKey)
		{
			if (PlayerPrefs.HasKey(inKey))
			{
				string strCache = PlayerPrefs.GetString(inKey);
				JSONObject json = new JSONObject(strCache);
				DateTime cacheTimeout = Util.DateTimeHelper.GetDateTime(json["time"].str);
				double dbTotalSeconds = Util.DateTimeHelper.DateTimeNow.Subtract(cacheTimeout).TotalSeconds;
				if (dbTotalSeconds > 0)
				{
					PlayerPrefs.DeleteKey(inKey);
				}
				else
				{
					return json;
				}
			}

			JSONObject obj = new JSONObject();
			// The new expiry is one day after the time parsed from GetUtcDate(); the object has no
			// "list" until SetPlayerIdCahce adds one.
			DateTime dateTime = DateTimeHelper.GetDateTime(DateTimeHelper.GetUtcDate()).AddDays(1);
			// Stored as text and read back through DateTimeHelper.GetDateTime when the cache is
			// next loaded.
			string strTime = dateTime.ToString("yyyy/MM/dd HH:mm:ss");
			obj.AddField("time", strTime);
			return obj;
		}
		#endregion
	}
}
