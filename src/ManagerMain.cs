/*
 * Persistent MonoBehaviour singleton that holds server addresses, login credentials, scene names
 * and loading-tip data, and drives every scene change. ChangeScene clears teleport, audio and
 * panel state, then starts LateChangeScene, which covers the screen with a loading panel, unloads
 * the current map, loads and if needed downloads the next map's bundles with a progress bar, and
 * finally loads the scene asynchronously. Returning to sign-in destroys this object and the asset
 * bundle manager so they are rebuilt. The remaining methods wrap server calls for biscuits, event
 * lottery and notification counters, writing results into ManagerSave.Player and then invoking an
 * optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

using UGui;

public class ManagerMain : MonoBehaviour {

	/// <summary>
	/// Indexes both AccountServerIpList and SwapUrlEntryHttpPosition, so its value must be in range
	/// for both arrays.
	/// </summary>
	[SerializeField]
	private E_ServerIdx serverIndex;
	[SerializeField]
	public string[] AccountServerIpList;

	//SwapUrlFileName是讀取的檔案名稱
	public string[] SwapUrlEntryHttpPosition;
	public string SwapUrlFileName = "LoginConfig.txt";
	public string SwapUrlServerIp;
	public string OtherFolderName = "Other";


	public string GameServerIp;
	public bool IsUrlChanged = false;
	public bool GameStart = false;

	public string PlayerID = string.Empty;
	public string Token = string.Empty;

	public static ManagerMain GameMain;
	/// <summary>
	/// Backed by the player save, not by this object.
	/// </summary>
	public DateTime BiscuitTime{get{return ManagerSave.Player.PlayerBiscuitTime;} set{ManagerSave.Player.PlayerBiscuitTime = value;}}

	public static bool IsReady = false;

	public string[] SceneName{get{return sceneName;}}
	/// <summary>
	/// Indexed by the int value of E_Scene, so order must match that enum; index 0 is empty.
	/// </summary>
	private string[] sceneName = {
		string.Empty,
		"tsSignIn",
		"tsMainGame",
		"tsMainEvent",
		"tsMainBattle",
		"EmptyScene"
	};

	public string DefaultIcon = "C11001";
	// add loading tips images here
	public Sprite TipIconImage;
	public Sprite TipBg;

	public static int ServerStatus = 0;
	public string GameVersion;

	public static Text textGameVersion;
	

	public string GetCheckNewServerHttp
	{
		get
		{
			// Entry address, platform name, an underscore and the file name, e.g.
			// "<entry>/Android_LoginConfig.txt" for the default file name.
			string CheckNewServerHttpPosition = SwapUrlEntryIp+AssetBundles.Utility.GetPlatformName()+ "_" +SwapUrlFileName;
			return CheckNewServerHttpPosition;
		}
	}
	
	static public string ServerMessage = string.Empty;
	public int ServerIndex{ get{ return (int)serverIndex;}}
	public void SetServerIndex( Dropdown _drop ) {serverIndex = (E_ServerIdx)_drop.value;  }

	public string SwapUrlEntryIp { get {return SwapUrlEntryHttpPosition[ServerIndex];}}
	public string GetGameServerIp{get{return GameServerIp;}}
	/// <summary>
	/// When IsUrlChanged is set, the swapped address replaces the list entry chosen by the server
	/// index.
	/// </summary>
	public string GetAccountServerIp{get{return IsUrlChanged ? SwapUrlServerIp : AccountServerIpList[ServerIndex];}}
	public System.DayOfWeek ServerDay{get{ return Util.DateTimeHelper.DateTimeNow.DayOfWeek;}}
	private unitTips _defaultTips;
	private int mTipCount = 3;
	private int mTipIdx = 0;
	public unitTips DefaultTips
	{ get
		{ 
			// Built on first read; this is also the only place mTexture is set, so TipBack stays
			// null until DefaultTips has been read once.
			if(_defaultTips == null)
			{
				_defaultTips = new unitTips();

				_defaultTips.Info.TipIcon = DefaultIcon;
				_defaultTips.IconSprite = TipIconImage;
				mTexture = TipBg.texture;
			}
			// Pre-increment before the modulo, so successive reads cycle the key suffix 1, 2, 0, 1
			// and so on.
			mTipIdx = ++mTipIdx % mTipCount;
			_defaultTips.Info.DefaultKey = "System_DefaultLoadingTip_" + mTipIdx;
			_defaultTips.Info.UseDefaultKey = true;
			return _defaultTips;
		}
	}
		
	// Use this for initialization
	void Awake () {
		// The first instance becomes GameMain; LateChangeScene resets it to null on return to
		// sign-in so the next instance can take over.
		if(GameMain != null)
			return;
		GameMain = this;
		BiscuitTime = new DateTime();
		
		DontDestroyOnLoad(this);
	}
	
	void Start () {


	}

	public void CheckBicket(Action _function = null)
	{
		JSONObject _json = new JSONObject();
		ManagerConnect.Info.DoCheckBiscuit(_json, (JSONObject _callback) => {
			// A null reply skips the time and biscuit updates, but the caller's callback still
			// runs.
			if(_callback != null){
				Util.DateTimeHelper.SetServerTime(_callback.GetStrValue("server_time"));
				BiscuitTime = Util.DateTimeHelper.GetDateTime(_callback.GetStrValue("biscuit_time"));
				ManagerSave.Player.PlayerBiscuit = _callback.GetIntValue("biscuit");
			}
			if(_function != null) _function();
		});
	}
	
	public string GetSceneName(E_Scene _scene){return sceneName[(int)_scene];}


	public void ChangeEventScene(string inMap, Action<bool> inCallback = null)
	{
		// An empty map name reports false without contacting the server.
		if (string.IsNullOrEmpty(inMap))
		{
			if (inCallback != null)
			{
				inCallback.Invoke(false);
			}
			return;
		}

		Debug.Log("ChangeEventScene Start SyncMapInfo inMap:" + inMap);
		//向Server請求地圖資訊
		ManagerConnect.SyncEnterMap.SyncMapInfo(inMap, (bool inResult) => {
			if (inResult)
			{
				// The map is cached before the scene change because ChangeScene is passed an empty
				// name and LateChangeScene then falls back to EventCache.SceneryName.
				ManagerTempInfo.Temp.EventCache.Set(inMap);
                ManagerTempInfo.Temp.EventCache.FlagGot = true;
				ChangeScene(E_Scene.MainEvent,string.Empty);
			}

			if (inCallback != null)
			{
				// The callback fires as soon as the scene change starts, not after the new scene
				// has loaded.
				inCallback.Invoke(inResult);
			}
		});
	}
	
	public void ReloadGame()
	{
		AssetBundles.AssetBundleManager.UnLoadVariants();
		ChangeScene(E_Scene.SignIn, string.Empty);
	}
	
	//換場景必須使用的
	public void ChangeScene(E_Scene _scene, string inMapName = "")
	{
		Singleton<ZalviMex.TeleportSingleton>.Instance.ClearTeleport();
		Util.FrameworkManager.GetFramework<ZalviMex.FatVelnefenProgram>().ClearFlag();
		
		UIAudioHelper.Play(eAudioType.ChangeScene, 0f, 1f);
		Singleton<Obrivel.AudioSingleton>.Instance.BGMKill(2);
		Singleton<Obrivel.AudioSingleton>.Instance.ClearAudioMap();
		CanvasControl.Instance.DoPanelCache ();
		StartCoroutine(LateChangeScene(_scene, inMapName));
	}
	
	IEnumerator LateChangeScene(E_Scene _scene, string inMapName = "")
	{
		Debug.Log("LateChanageScene:"+_scene);
		Debug.Log("LoadingPanel LeaveSceneParam");
		//进入主场景后加载一个Panel让画面黑掉
		LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel> ("UGuiPrefabs/LoadingPanel");
		panel.Refresh(UGui.LoadingParam.LeaveSceneParam);
		//等待切换画面的特效
		yield return new WaitForEndOfFrame();
		// Waits for the panel's transition animation so unloading happens behind a covered screen.
		yield return StartCoroutine(panel.ProcessWaitAnimatorFinished());
		Debug.Log("Loading Transition done");
		
		//unLoadmap
		ManagerBundle.GameBundle.UnLoadMap(string.Empty);
		Resources.UnloadUnusedAssets();
		
		yield return new WaitForEndOfFrame();

		string loadMapName = string.IsNullOrEmpty(inMapName) ? ManagerTempInfo.Temp.EventCache.SceneryName : inMapName;
		
		if(!string.IsNullOrEmpty(loadMapName))
		{
			panel.SetDescription( LocalizeManager.Instance.GetMessage("Loading_UnloadAsset") );
			panel.HideBar();
			yield return new WaitForEndOfFrame();
			
			//先Load地圖可以偵測有沒有需要載入的遊戲資料
			ManagerBundle.GameBundle.LoadMap(loadMapName);
			yield return new WaitForEndOfFrame();
			
			//取得要沒載入的地圖
			List<string> mapList = AssetBundles.AssetBundleManager.GetAllDownloadMap();
			if(mapList.Count > 0)
			{
				//googleAnalytics 上報地圖名稱
				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogTiming("Download", 30, "Map", loadMapName);
				
				//計時
				float startTime = Time.realtimeSinceStartup;
				
				//顯示說明
				panel.SetDescription( LocalizeManager.Instance.GetMessage("Loading_DownloadMap") );
				panel.ShowBar();
				panel.ReSetBar(mapList.Count, eLoadingPercent.Percent);
				yield return new WaitForEndOfFrame();
				
				//等待下載
				do
				{
					// Polled once per frame until every download is done; the bar was reset to the
					// map count, and the final UpdateBar with that count fills it completely.
					panel.UpdateBar( AssetBundles.AssetBundleManager.GetDownloadProgress(mapList) );
					yield return new WaitForEndOfFrame();
				}
				while(!AssetBundles.AssetBundleManager.IsAllDownloadDone());

				//最后刷新一次防止100%卡顿
				panel.UpdateBar(mapList.Count);
				
				//計算時間
				float downloadTime = Time.realtimeSinceStartup - startTime;
				// Seconds are rounded up, then integer-divided, e.g. 130.2 s becomes 131 and then
				// 2 minutes; anything under 60 s reports 0 or 1.
				int mins = Mathf.CeilToInt(downloadTime ) / 60;
				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent("Download", "Map" + loadMapName, mins.ToString());
			}
			
			//切換場景到遊戲地圖
			panel.SetDescription( LocalizeManager.Instance.GetMessage("Loading_LoadScene") );
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("Loading Scene Aysnc to MapName: " + loadMapName);
		
		// Destroy is deferred until after the current frame, so the LoadSceneAsync call below
		// still runs from this coroutine.
		if(_scene == E_Scene.SignIn && GameMain!=null)
		{
			IsReady = false;
			GameObject.Destroy(GameMain.gameObject);	
			GameMain = null;
			AssetBundles.AssetBundleManager bundleObj = AssetBundles.AssetBundleManager.Instance;
			if (bundleObj != null)
			{
				GameObject.Destroy(bundleObj.gameObject);
				AssetBundles.AssetBundleManager.Instance = null;
			}
			ManagerData.IsReady = false;
		}

		SceneManager.LoadSceneAsync(sceneName[(int)_scene]);
	}
	
	public unitTips GetRandomTip()
	{
		// With no tips in the game data, the rotating default tip is used instead.
		return ManagerData.GameData.GetTipCount<=0 ? DefaultTips : ManagerData.GameData.GetLoadingTips;
	}

	public Sprite TipSprite
	{
		set { mSprite = value;}
		get { return mSprite;}
	}
	public Texture TipBack
	{
		get { return mTexture;}
	}
	Sprite mSprite;
	Texture mTexture;

	public  void CheckMapEventLottery(Action _function = null)
	{
		// Clears the forced-update flag and stores the next refresh time before applying any map
		// info.
		ManagerConnect.Info.GetEventLotteryAmount((JSONObject _callback) => {
			
			Util.DateTimeHelper.SetServerTime(_callback.GetStrValue("server_time"));
			
			ManagerSave.Player.EventLotteryForceUpdate = false;
			ManagerSave.Player.EventLotteryTime = Util.DateTimeHelper.GetDateTime(_callback.GetStrValue("re_time"));

			if (_callback.HasField ("map_info")) 
			{
				ManagerSave.Player.UpdateMapInfo (_callback ["map_info"]);
			}

			if(_function != null) _function();
		});
	}

	

	public void CheckNotifyTips(Action _function = null)
	{
		// When unsuitable, the method returns without calling _function at all.
		if( IsNotSuitForConnecting == true ) return;

		ManagerConnect.Info.DoCheckNotifyTips ((JSONObject _callback) => {
			if (_callback.HasField ("counter")) 
			{
				// Each key of the "counter" object is stored with its integer value as a
				// notification counter.
				for(int i=0; i<_callback["counter"].Count; ++i)
				{
					string key = _callback["counter"].keys[i];
					ManagerSave.Player.SetNotifyTipInfo( key, _callback["counter"][key].IntNum);
				}
			}
			
			if (_function != null)
				_function ();
		});
	}

	//遊戲中跳出 Loading 畫面，請求連線畫面，或是顯示錯誤訊息的時候，令 HUD 消失
	public static bool IsNotSuitForConnecting
	{
		get
		{
			// True while the loading panel, the connect panel or a message box is active; any one
			// of them is enough.
			LoadingPanel loadingPanel = CanvasControl.Instance.FindPanel<LoadingPanel>();
			if (loadingPanel != null && loadingPanel.isActiveAndEnabled)
			{
				return true;
			}

			ConnectPanel connectPanel = CanvasControl.Instance.FindPanel<ConnectPanel>();
			if (connectPanel != null && connectPanel.isActiveAndEnabled)
			{
				return true;
			}
			
			MessageBox messageBox = GameObject.FindObjectOfType<MessageBox>();
			if (messageBox != null && messageBox.isActiveAndEnabled)
			{
				return true;
			}
			return false;
		}
	}
}
