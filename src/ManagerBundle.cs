/*
 * Loads the game's assets either from Unity asset bundles or, in simulation mode, from Resources,
 * and hands results back through callbacks. A single ManagerBundle instance becomes the static
 * GameBundle in Awake and points AssetBundleManager at BundleHttpPosition. Initialize loads the
 * manifest, selects the voice variant, and downloads uncached bundles with a LoadingPanel showing
 * progress. It then reads game data and initializes the table data classes. Sprite, texture,
 * prefab, text-table and map requests then run as coroutines on this MonoBehaviour. Bundle names
 * come from the lowercased E_BundleKind name, except map bundles, which are MapAssetName followed
 * by the map name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UGui;
using Obrivel;

/// <summary>
/// Each value's lowercased name is used as its asset bundle name by GetAssetBundleTypeName. In
/// simulation mode, LoadResource maps each value to a Resources folder instead.
/// </summary>
public enum E_BundleKind
{
	None,
	
	Icon_Chapters,
	Icon_Characters,
	Icon_Equips,
	Icon_Items,
	Icon_Materials,
	Icon_ShopItem,
	Icon_Others,
	Icon_Base,
	Icon_Achievement,
	Icon_Tickets,
	Icon_Event,
	Icon_RaidEvent,

	Chapters,
	Characters,
	Equips,
	Items,
	Materials,
	ShopItems,
	Shops,
	Base,
	Event,
	RaidEvent,

	ArtNickName,

	ScenePhotograph,

	Banner,

	Gacha,
	
	Icon_Cosplay,
	
	Cosplay,

	Voice_Ch1,
	Voice_Ch2,
	Voice_Ch3,
	Voice_Ch4,
	Voice_Ch5,

	Voice_Share,

	IapPicture,

	CharacterAnime_Image,
	CharacterIcon,
	CosplayShopIcon,
	CosplayShopPic
}

public class ManagerBundle : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to run Init is stored here; later instances leave it unchanged.
	/// </summary>
	static public ManagerBundle GameBundle = null;

	/// <summary>
	/// In DownloadAssetBundles, when this is set and GameDataNoBundle is not, only bundles named in
	/// TableBundleList are loaded.
	/// </summary>
	public bool SimulationNoBundle;
	/// <summary>
	/// With simulation on, this makes Initialize read game data directly, skipping the download. It
	/// also makes IsTableBundleList return false, and it switches BuildSetMapSprite to bundle
	/// loading.
	/// </summary>
	public bool GameDataNoBundle;
	/// <summary>
	/// Lowercased bundle names of kinds that still load from bundles while simulating; they are
	/// matched against E_BundleKind names in IsTableBundleList.
	/// </summary>
	public List<string> TableBundleList;

	public string BundleHttpPosition;

	/// <summary>
	/// The PlayerPrefs key whose absence marks the first completed download, so analytics can log
	/// that case under its own label.
	/// </summary>
	public const string EverDownloadedKey = "FirstDownload";
	/// <summary>
	/// Prefix for map bundle names. Any manifest bundle whose name contains it is left out of the
	/// startup download.
	/// </summary>
	public const string MapAssetName = "map";
	public const string LastSelectVoiceKey = "SelectVoice";

	/// <summary>
	/// Bundle name from the last LoadMap call. UnLoadMap uses it when given an empty name, and it
	/// is not cleared after unloading.
	/// </summary>
	string mLastMapAsset = string.Empty;

	/// <summary>
	/// Its lowercased name is both the active bundle variant and the substring used to pick variant
	/// bundles to download.
	/// </summary>
	public eVoiceKind VoiceKind;

    /// <summary>
    /// Placeholders assigned to UI targets while a sprite loads. They stay in place when the load
    /// yields nothing.
    /// </summary>
    public Sprite EmptySprite;
    public Sprite BlackSprite;

	void Awake ()
	{
		// Awake runs before Start, so GameBundle and the bundle URL are set before other
		// components' Start methods run.
		Init();
	}

	void Init()
	{
		// A second ManagerBundle returns here without touching the voice or the bundle URL.
		if( GameBundle != null )
			return;

		GameBundle = this;
		// Restores the voice saved in PlayerPrefs via MyVoiceKind, falling back to the serialized
		// field value when nothing was saved.
		VoiceKind = MyVoiceKind;

		AssetBundleManager.SetSourceAssetBundleURL( BundleHttpPosition );
	}

	public IEnumerator Initialize()
	{
		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundleManager.Initialize();
		// A null request means nothing needs awaiting, so execution goes straight to the error
		// check.
		if (request != null)
			yield return StartCoroutine(request);

        // A manifest failure stops Initialize before variants, game data and table initialization.
        if (AssetBundleManager.bError)
            yield break;

		// Variant bundles resolve to the selected voice; for example, eVoiceKind.TW gives the
		// variant "tw".
		AssetBundleManager.ActiveVariants = new string[] { VoiceKind.ToString().ToLower() };

		// Both flags must be set to skip bundles; simulation alone still takes the download path.
		if (AssetBundleManager.IsSimulateAssetBundle && GameDataNoBundle)
		{
			yield return StartCoroutine(ManagerData.GameData.ReadFile());
		}
		else
		{
			// DownloadAssetBundles reads game data itself as its final step, so both branches
			// leave game data read before the table Init calls below.
			yield return StartCoroutine(DownloadAssetBundles());
		}
		// 讀取json表測試
		TutorialTableData.Init();
		AnnounceTableData.Init();
		AlbumPetTableData.Init();
		AlbumEnemyTableData.Init();
		AlbumStoryTableData.Init();
		SystemSwitchTableData.Init();
		EventLockerTableData.Init();
		GuildItemTableData.Init();
		ImageHelpTableData.Init();
		BannedWordTableData.Init();
		LazyPlayerNameTableData.Init();

		ZalviMex.BattleHelper.InitParameter();
	}

	/// <summary>
	/// Runs in stages, each separated by end-of-frame yields so the panel can redraw. It builds the
	/// bundle list and measures uncached sizes. It then starts loading every listed bundle and
	/// polls download progress until done. Next it verifies the loaded bundles and logs analytics.
	/// Game data is read last, from the loaded bundles. A failed verification sets bError and
	/// returns before that read.
	/// </summary>
	IEnumerator DownloadAssetBundles()
	{
        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
		panel.Refresh( LoadingParam.AssetBundleParam );
		panel.SetDescription( LocalizeManager.Instance.GetMessage("Download_CheckGameData") );
		panel.ReSetBar( 1, eLoadingPercent.Percent );
		panel.ShowBar();
		yield return new WaitForEndOfFrame();

		// Every bundle name in the manifest, including variant names.
		string[] assetBundlesName = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();

		List<string> loadBundleAll = new List<string>();

		// 準備本地化的多國圖檔
		for (int i = 0; i < assetBundlesName.Length; i++)
		{
			// Three filters drop a name. Names containing MapAssetName are dropped because maps
			// load later through LoadMap. Names containing a dot are dropped because variant
			// bundles are added by the next loop. When SimulationNoBundle is set and
			// GameDataNoBundle is not, names outside TableBundleList are dropped too.
			string bundleName = assetBundlesName[i];
			
			// 地圖就別一併讀進來了
			if ( bundleName.Contains( MapAssetName ) )
				continue;
			
			if ( bundleName.Contains( "." ) )
				continue;

			//tables資料夾表單
			if( !GameDataNoBundle && !TableBundleList.Contains( bundleName ) && SimulationNoBundle )
				continue;

			loadBundleAll.Add( bundleName );
		}

        string[] assetBundlesVar = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundlesWithVariant();
	    var targetVar = VoiceKind.ToString().ToLower();
        for (int i = 0; i < assetBundlesVar.Length; i++)
        {
            string varName = assetBundlesVar[i];

            // Matches the voice string anywhere in the name; with voice "tw", a variant bundle
            // whose name contains "tw" is added.
            if (varName.Contains(targetVar))
            {
                //bundlename.1   .並不是一個正常複寫,所以需要補回來
                loadBundleAll.Add(varName);
            }
        }

		yield return new WaitForEndOfFrame();

		//建立下載的ASSETMAP
		List<string> realDownloadAsset = AssetBundleManager.GetNoCachedAssetName( loadBundleAll );
		// Only bundles not already cached count toward sizing, the size-query bar and analytics;
		// cached ones are still loaded below.
		int downloadCount = realDownloadAsset.Count;

		// 用來顯示下載量的容器
		long totalSize = 0;
		Dictionary< string, long > sizeMap = new Dictionary< string, long >();

		// DL size
		if( downloadCount > 0 )
		{
			panel.SetDescription( LocalizeManager.Instance.GetMessage("Download_StartUI") );
			panel.ReSetBar( downloadCount, eLoadingPercent.OneByOne );

			// Sizes are queried one file per frame. sizeMap keeps each file's size so
			// GetDownloadProgress can turn per-file progress into bytes.
			for (int i = 0; i < downloadCount; i++)
			{
				string assetName = realDownloadAsset[i];
				long fileSize = AssetBundleManager.GetDownloadSize( assetName );
				totalSize += fileSize;
				sizeMap[ assetName ] = fileSize;

				yield return new WaitForEndOfFrame();
				panel.UpdateBar(0);
			}

			yield return new WaitForEndOfFrame();
		}

		float startTime = Time.realtimeSinceStartup;
		// Starts loading every selected bundle, cached or not; uncached ones join the download map
		// read just after.
		for (int i = 0; i < loadBundleAll.Count; i++)		
		{
			string bundleName = loadBundleAll[i];
            AssetBundleManager.LoadAssetBundleAll( bundleName );
		}
		yield return new WaitForEndOfFrame();

		// Get total download list
		List<string> downloadList = AssetBundleManager.GetAllDownloadMap();
		// An empty map means everything came from cache, which skips the progress display and the
		// load check.
		if ( downloadList.Count > 0 )
		{
			panel.SetDescription( LocalizeManager.Instance.GetMessage("Download_Downloading") );
			
			// Initial Download PanelInfo
			panel.ReSetBar( (int)totalSize, eLoadingPercent.Percent );
			// The bar range is the byte total from the sizing loop, so the bytes from
			// GetDownloadProgress fill it directly.
			panel.SetFileSize( totalSize, 0);
			panel.ShowFileSize( true );
			panel.ShowPercent( false );

			panel.ShowBar();

			yield return new WaitForEndOfFrame();

			// Get Download Progress until all done
			do
			{
				// The do-while polls at least once, updating the bar and byte label each frame
				// until every download reports done.
				long nowSize = AssetBundleManager.GetDownloadProgress( sizeMap );
				panel.UpdateBar( nowSize );
				panel.SetFileSize( totalSize, nowSize);

				yield return new WaitForEndOfFrame();
			}
			while( !AssetBundleManager.IsAllDownloadDone() );

			// Finished.
			panel.UpdateBar( realDownloadAsset.Count );
			panel.SetDescription( LocalizeManager.Instance.GetMessage("Download_Finish") );
			yield return new WaitForEndOfFrame();
			panel.ShowPercent( true );
			panel.ShowFileSize( false );

			// Check AB Ready.
			if( AssetBundleManager.CheckLoadedAsset( loadBundleAll ) == false )
			{
				// Flags the failure so Initialize's caller can see it through
				// AssetBundleManager.bError, and skips reading game data.
				AssetBundleManager.bError = true;
				yield break;
			}
		}

		// 紀錄更新時間
		if( downloadCount > 0 )
		{
			// Elapsed time covers loading and downloading, not the earlier size queries.
			float downloadTime = Time.realtimeSinceStartup - startTime;
			// Whole minutes after rounding seconds up; for example, 125.3 s becomes 126, then 126
			// / 60 = 2.
			int mins = Mathf.CeilToInt(downloadTime)/60;
			Singleton<GoogleAnalyticsSingleton>.Instance.LogTiming("Download",60,"Asset Bundle",realDownloadAsset.Count.ToString() );
			if( PlayerPrefs.HasKey( EverDownloadedKey ) )
			{
				Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent( "Download", "Asset Bundle", mins + " minutes" );
			}
			else
			{
				Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent( "Download", "Asset Bundle first", mins + " minutes" );
				
				// Set only after the first logged download, so later downloads log under "Asset
				// Bundle".
				PlayerPrefs.SetInt( EverDownloadedKey, 1 );
			}
		}

		// Read GameData
		yield return StartCoroutine( ManagerData.GameData.ReadFile() );
	}
	/// <summary>
	/// For example, mapName "01" loads bundle "map01" and remembers it for UnLoadMap. In simulation
	/// mode, nothing is loaded and nothing is remembered.
	/// </summary>
	public void LoadMap( string mapName )
	{
		if( string.IsNullOrEmpty( mapName ) )
			return;

		if ( AssetBundleManager.IsSimulateAssetBundle )
		{
		}
		else
		{
			string targetMap = MapAssetName + mapName;
			mLastMapAsset = targetMap;
			AssetBundleManager.LoadAssetBundleAll( targetMap );
		}
	}
	/// <summary>
	/// After this, UnLoadMap with an empty name finds no target and unloads nothing.
	/// </summary>
	public void ClearTempLastMap()
	{
		mLastMapAsset = string.Empty;
	}
	/// <summary>
	/// A non-empty name targets MapAssetName plus that name. An empty one falls back to the last
	/// LoadMap bundle, and nothing happens if that is empty too. Simulation mode does nothing.
	/// </summary>
	public void UnLoadMap( string mapName )
	{
		if ( AssetBundleManager.IsSimulateAssetBundle )
		{
		}
		else
		{
			string targetMap = string.Empty;
			if( string.IsNullOrEmpty( mapName ) )
			{
				targetMap = mLastMapAsset;
			}
			else
			{
				targetMap = MapAssetName + mapName;
			}
			
			if( string.IsNullOrEmpty( targetMap ) == false )
			{
				AssetBundleManager.UnloadAssetBundle(targetMap);
				Debug.Log( "UnLoadMap: " + targetMap );
			}
		}
	}

	// Spawn object 的版本
	public void InstantiatePrefabAsync( E_BundleKind assetKind, string assetName , System.Action< GameObject > inCallback )
	{
		// The coroutine runs on this component, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine( InstantiateGameObjectAsync( assetKind, assetName, inCallback ) );
	}

	// Spawn object 的版本
	protected IEnumerator InstantiateGameObjectAsync( E_BundleKind assetKind, string assetName, System.Action< GameObject > inCallback )
	{
		// Produces a new instance of the prefab; the callback gets null for an empty name or an
		// asset that was not found.
		GameObject newObject = null;

		if(string.IsNullOrEmpty(assetName))
		{
			if( inCallback != null ) inCallback( newObject );

			yield break;
		}

		if (AssetBundleManager.IsSimulateAssetBundle)
		{
			// Simulation mode loads from the Resources folder that LoadResource picks for the
			// kind, then clones it.
			newObject = LoadResource<GameObject>( assetKind, assetName );
			newObject = Instantiate( newObject ) as GameObject;
		}
		else
		{
			string assetBundleName = string.Empty;

			// Scene photographs live in a per-map bundle named MapAssetName plus the asset name;
			// every other kind uses its lowercased kind name.
			if( assetKind == E_BundleKind.ScenePhotograph )
			{
				assetBundleName = MapAssetName + assetName;
			}
			else
			{
				assetBundleName = this.GetAssetBundleTypeName( assetKind );
			}

			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
			// On this path the callback is never invoked, so callers waiting on it get no answer.
			if (request == null)
			{
				Debug.LogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");
				yield break;
			}
			yield return StartCoroutine(request);

			GameObject prefab = request.GetAsset<GameObject>();
			if (prefab != null)
			{
				// Instantiate new object.
				newObject = Instantiate(prefab) as GameObject;
			}
			else
			{
				Debug.LogError("Failed to GetAsset from request");
			}
		}

		if( inCallback != null ) inCallback( newObject );

	}

	/// <summary>
	/// 讀檔案的版本　ＶＯＩＣＥ
	/// </summary>
	public void GetDataFile(string assetBundleName, string assetName, System.Action<TextAsset> _function)
	{
		// Has no Resources fallback: it always loads from the named bundle, even in simulation
		// mode.
		StartCoroutine(BundleLoadDataFile( assetBundleName, assetName, _function ) );
	}
	/// <summary>
	/// The callback is invoked without a null check and receives null when the asset is missing
	/// from a loaded request. It is not invoked at all when no request could be made.
	/// </summary>
	public IEnumerator BundleLoadDataFile (string assetBundleName, string assetName, System.Action<TextAsset> _function)
	{
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName,assetName,typeof(TextAsset));
		if (request == null)
		{
			ManagerInfo.ValvatecLog("BundleLoadDataFile","Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".",ManagerInfo.LogType.Error);
			yield break;
		}
		yield return StartCoroutine(request);
		TextAsset _file = request.GetAsset<TextAsset>();
		_function(_file);
	}

	/// <summary>
	/// useloadresouce and load prefab 都會用到這版　改寫載入到callback結束
	/// </summary>
	public void LoadPrefabAsync( E_BundleKind assetKind, string assetName , System.Action< GameObject > inCallback )
	{
		// Unlike InstantiatePrefabAsync, the callback receives the prefab asset itself rather than
		// a copy.
		StartCoroutine( LoadGameObjectAsync( assetKind, assetName, inCallback ) );
	}
	protected IEnumerator LoadGameObjectAsync( E_BundleKind assetKind, string assetName, System.Action< GameObject > inCallback )
	{
		GameObject newObject = null;

		if(string.IsNullOrEmpty(assetName))
		{
			if( inCallback != null ) inCallback( newObject );
			yield break;
		}

		if (AssetBundleManager.IsSimulateAssetBundle)
		{
			newObject = LoadResource<GameObject>( assetKind, assetName );
		}
		else
		{
			string assetBundleName = string.Empty;

			if( assetKind == E_BundleKind.ScenePhotograph )
			{
				assetBundleName = MapAssetName + assetName;
			}
			else
			{
				assetBundleName = this.GetAssetBundleTypeName( assetKind );
			}

			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
			if (request == null)
			{
				Debug.LogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");
				yield break;
			}
			yield return StartCoroutine(request);

			newObject = request.GetAsset<GameObject>();
			if (newObject == null)
			{
				Debug.LogError("Failed to GetAsset from request");
			}
		}

		if( inCallback != null ) inCallback( newObject );
	}

	/// <summary>
	/// Uses Resources only when simulating and the kind is not in TableBundleList; otherwise it
	/// loads from the kind's bundle. An empty name calls back with null at once. A failed request
	/// calls back not at all.
	/// </summary>
	public IEnumerator BundleSetSprite(string assetName, E_BundleKind assetKind, System.Action<Sprite> _function)
	{
		Sprite _file = null;

		if( string.IsNullOrEmpty( assetName ) )
		{
			_function(_file);
			yield break;
		}

		// IsTableBundleList is false whenever GameDataNoBundle is set, so simulation then always
		// uses Resources here.
		if (AssetBundleManager.IsSimulateAssetBundle && !this.IsTableBundleList( assetKind ))
		{
			_file = LoadResource<Sprite>( assetKind, assetName );
		}
		else
		{
			string assetBundleName = this.GetAssetBundleTypeName( assetKind );
			
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));
			if (request == null)
			{
				ManagerInfo.ValvatecLog("BundleLoadDataFile","Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
				yield break;
			}
			yield return StartCoroutine(request);
			_file = request.GetAsset<Sprite>();
		}
		_function(_file);
	}
	/// <summary>
	///  將圖片透過 bundle 或 resouce 讀檔進來
	/// </summary>
	/// <param name="assetName"></param>檔名包含副檔名
	/// <param name="_sprite"></param>
	/// <returns></returns>
	public IEnumerator BundleSetSprite( string assetName, E_BundleKind assetKind, System.Action<Texture2D> _sprite )
	{
		// Both paths load a Sprite and pass on its texture, or null when no sprite was found.
		Sprite _file = null;
		
		if( string.IsNullOrEmpty( assetName ) )
		{
			_sprite(null);
			yield break;
		}
		
		if (AssetBundleManager.IsSimulateAssetBundle && !this.IsTableBundleList( assetKind ))
		{
			_file = LoadResource<Sprite>( assetKind, assetName );
		}
		else
		{
			string assetBundleName = this.GetAssetBundleTypeName( assetKind );
			
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));
			if (request == null)
			{
				ManagerInfo.ValvatecLog("BundleLoadDataFile","Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
				yield break;
			}
			yield return StartCoroutine(request);
			_file = request.GetAsset<Sprite>();
		}
		_sprite(_file != null ? _file.texture : null);
	}
	/// <summary>
	/// Simulation loads a Texture directly, while the bundle path loads a Sprite and takes its
	/// texture. GetTexture reaches this overload because its callback is an Action&lt;Texture&gt;.
	/// </summary>
	public IEnumerator BundleSetSprite( string assetName, E_BundleKind assetKind, System.Action<Texture > _sprite )
	{
		Texture _file = null;
		
		if( string.IsNullOrEmpty( assetName ) )
		{
			_sprite(_file);
			yield break;
		}
		
		if (AssetBundleManager.IsSimulateAssetBundle && !this.IsTableBundleList( assetKind ))
		{
			_file = LoadResource<Texture>( assetKind, assetName );
		}
		else
		{
			string assetBundleName = this.GetAssetBundleTypeName( assetKind );
			
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite));
			if (request == null)
			{
				ManagerInfo.ValvatecLog("BundleLoadDataFile","Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".", ManagerInfo.LogType.Error);
				yield break;
			}
			yield return StartCoroutine(request);
			Sprite loadedSprite = request.GetAsset<Sprite>();
			_file = loadedSprite != null ? loadedSprite.texture : null;
		}
		_sprite(_file);
	}

	/// <summary>
	/// Loads a sprite from a map's bundle, using the map name rather than an E_BundleKind.
	/// </summary>
	public IEnumerator BuildSetMapSprite (string assetName, string bundleName, System.Action<Sprite> _function)
	{
		Sprite _file = null;

		if( string.IsNullOrEmpty( assetName ) )
		{
			_function(_file);
			yield break;
		}
		
		// Simulation reads from a per-map subfolder of SceneryPath, for example SceneryPath +
		// "01/" + assetName. When GameDataNoBundle is set, the map bundle is used even in
		// simulation.
		if (AssetBundleManager.IsSimulateAssetBundle && !GameDataNoBundle)
		{
			_file = Resources.Load<Sprite>( ManagerInfo.SceneryPath + bundleName + "/" + assetName );
		}
		else
		{
			// Turns the map name into its bundle name, for example "01" into "map01", matching the
			// names LoadMap uses.
			bundleName = MapAssetName + bundleName;
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(bundleName,assetName,typeof(Sprite));
			if (request == null)
			{
				ManagerInfo.ValvatecLog("BundleSetSprite","Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + bundleName + ".",ManagerInfo.LogType.Error);
				yield break;
			}
			yield return StartCoroutine(request);
			_file = request.GetAsset<Sprite>();
		}
		_function(_file);
	}
	/// <summary>
	/// Yielding on the inner coroutine lets a caller's coroutine wait until the callback has run.
	/// </summary>
	public IEnumerator GetTexture( string assetName, E_BundleKind assetKind, System.Action<Texture> _tex)
	{
		yield return StartCoroutine (BundleSetSprite( assetName, assetKind, _tex ) );
	}
	/// <summary>
	/// Fire-and-forget form of GetSprite; the caller cannot wait on it.
	/// </summary>
	public void GetSpriteAsync( string inSpriteName, E_BundleKind inKind, System.Action< Sprite > inCallback )
	{
		StartCoroutine( BundleSetSprite( inSpriteName, inKind, inCallback ) );
	}
	public IEnumerator GetSprite( string assetName, E_BundleKind assetKind, System.Action<Sprite> _sprite)
	{
		yield return StartCoroutine( BundleSetSprite( assetName, assetKind, _sprite ) );
	}

	/// <summary>
	/// Builds a Resources path from a folder chosen by kind plus assetName, returning null when
	/// nothing is found there. Voice channels take their folder from ManagerInfo.VoicePath for the
	/// current VoiceKind.
	/// </summary>
	public T LoadResource<T>( E_BundleKind inType, string assetName ) where T : UnityEngine.Object
	{
		T asset = null;

		switch( inType )
		{
		case E_BundleKind.Icon_Chapters:
			asset = Resources.Load<T>( "icons/chapters/" + assetName );
			break;
		case E_BundleKind.Icon_Characters:
			asset = Resources.Load<T>( "icons/characters/" + assetName );
			break;
		case E_BundleKind.Icon_Equips:
			asset = Resources.Load<T>( "icons/equips/" + assetName );
			break;
		case E_BundleKind.Icon_Items:
			asset = Resources.Load<T>( "icons/items/" + assetName );
			break;
		case E_BundleKind.Icon_Materials:
			asset = Resources.Load<T>( "icons/materials/" + assetName );
			break;
		case E_BundleKind.Icon_ShopItem:
			asset = Resources.Load<T>( "icons/shopitems/" + assetName );
			break;
		case E_BundleKind.Icon_Others:
			asset = Resources.Load<T>( "icons/others/" + assetName );
			break;
		case E_BundleKind.Icon_Base:
			asset = Resources.Load<T>( "icons/base/" + assetName );
			break;
		case E_BundleKind.Icon_Achievement:
			asset = Resources.Load<T>( "icons/achievement/" + assetName );
			break;
		case E_BundleKind.Icon_Tickets:
			asset = Resources.Load<T>( "icons/tickets/" + assetName );
			break;
		case E_BundleKind.Icon_Event:
			asset = Resources.Load<T>( "icons/event/" + assetName );
			break;
		case E_BundleKind.Icon_RaidEvent:
			asset = Resources.Load<T>( "icons/raidevent/" + assetName );
			break;

		case E_BundleKind.Chapters:
			asset = Resources.Load<T>( "pictures/chapters/" + assetName );
			break;
		case E_BundleKind.Characters:
			asset = Resources.Load<T>( "pictures/characters/" + assetName );
			break;
		case E_BundleKind.Equips:
			asset = Resources.Load<T>( "pictures/equips/" + assetName );
			break;
		case E_BundleKind.Items:
			asset = Resources.Load<T>( "pictures/items/" + assetName );
			break;
		case E_BundleKind.Materials:
			asset = Resources.Load<T>( "pictures/materials/" + assetName );
			break;
		case E_BundleKind.ShopItems:
			asset = Resources.Load<T>( "pictures/shopitems/" + assetName );
			break;
		case E_BundleKind.Shops:
			// This folder name differs from the kind name, which is "Shops".
			asset = Resources.Load<T>( "pictures/shop/" + assetName );
			break;
		case E_BundleKind.Base:
			asset = Resources.Load<T>( "pictures/base/" + assetName );
			break;
		case E_BundleKind.Event:
			asset = Resources.Load<T>( "pictures/event/" + assetName );
			break;
		case E_BundleKind.RaidEvent:
			asset = Resources.Load<T>( "pictures/raidevent/" + assetName );
			break;

		case E_BundleKind.Gacha:
			asset = Resources.Load<T>( "pictures/gacha/" + assetName );
			break;

		case E_BundleKind.ArtNickName:
			asset = Resources.Load<T>( ManagerInfo.NickNamePicture + assetName );
			break;

		case E_BundleKind.ScenePhotograph:
			asset = Resources.Load<T>( ManagerInfo.SceneryPath + assetName );
			break;

		case E_BundleKind.Banner:
			asset = Resources.Load<T>( ManagerInfo.BannerPicture + assetName );
			break;

		case E_BundleKind.Cosplay:
			asset = Resources.Load<T>( "pictures/cosplay/" + assetName );
			break;

		case E_BundleKind.Icon_Cosplay:
			asset = Resources.Load<T>( "icons/cosplay/" + assetName );
			break;

		case E_BundleKind.IapPicture:
			asset = Resources.Load<T>( "pictures/iap/" + assetName );
			break;


		case E_BundleKind.Voice_Ch1:
		case E_BundleKind.Voice_Ch2:
		case E_BundleKind.Voice_Ch3:
		case E_BundleKind.Voice_Ch4:
		case E_BundleKind.Voice_Ch5:
		{
            string voiceLang = ManagerInfo.VoicePath(inType, VoiceKind);
			asset = Resources.Load<T>( voiceLang + assetName );
		}
			break;

		case E_BundleKind.Voice_Share:
		// Voice_Share, None, CharacterAnime_Image, CharacterIcon, CosplayShopIcon and
		// CosplayShopPic land here. For example, CharacterIcon with "a01" loads
		// "charactericon/a01".
		default:
		{
			string path = string.Format( "{0}/{1}", inType.ToString().ToLower(), assetName );
			asset = Resources.Load<T>( path );
		}
			break;
		}

		return asset;
	}

	/// <summary>
	/// For example, Icon_Items gives "icon_items"; these names must match the bundle names in the
	/// manifest.
	/// </summary>
	public string GetAssetBundleTypeName( E_BundleKind inType )
	{
		return inType.ToString().ToLower();
	}

    /// <summary>
    /// Null targets are ignored.
    /// </summary>
    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, UnityEngine.UI.Image inSprite, bool bDefaultEmpty = true)
    {
		if( inSprite == null )
			return;

        // The placeholder shows right away; the lambda swaps in the real sprite only when one
        // arrives.
        inSprite.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;

        StartCoroutine(BundleSetSprite(inSpriteName, inKind, (outSprite) =>
        {
            if (outSprite != null)
            {
                inSprite.sprite = outSprite;
            }
        }));
    }

	/// <summary>
	/// Leaves the current sprite in place until the new one loads, with no placeholder.
	/// </summary>
	public void GetSpriteAsyncNoDefault(string inSpriteName, E_BundleKind inKind, UnityEngine.UI.Image inSprite)
	{
		if( inSprite == null )
			return;
		
		StartCoroutine(BundleSetSprite(inSpriteName, inKind, (outSprite) =>
		{
			if (outSprite != null)
			{
				inSprite.sprite = outSprite;
			}
		}));
	}

	/// <summary>
	/// Same flow as the Image overload, writing to sprite2D.
	/// </summary>
	public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, UI2DSprite inSprite, bool bDefaultEmpty = true)
    {
		if( inSprite == null )
			return;

        inSprite.sprite2D = bDefaultEmpty ? EmptySprite : BlackSprite;

        StartCoroutine(BundleSetSprite(inSpriteName, inKind, (outSprite) =>
        {
            if (outSprite != null)
            {
                inSprite.sprite2D = outSprite;
            }
        }));
    }

	/// <summary>
	/// Same flow as the Image overload, writing to the renderer's sprite.
	/// </summary>
	public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, SpriteRenderer inRenderer, bool bDefaultEmpty = true)
    {
		if( inRenderer == null )
			return;
		
        inRenderer.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;
		
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, (outSprite) =>
        {
            if (outSprite != null)
            {
                inRenderer.sprite = outSprite;
            }
        }));
    }

    public void GetSpriteAsync(string inSpriteName, E_BundleKind inKind, Sprite inSprite)
    {
        StartCoroutine(BundleSetSprite(inSpriteName, inKind, (outSprite) =>
        {
            if (outSprite != null)
            {
                inSprite = outSprite;
            }
        }));
    }

	/// <summary>
	/// Map-bundle version of the Image overload, going through BuildSetMapSprite.
	/// </summary>
	public void GetSpriteMap(string inSpriteName, string inMapName, UnityEngine.UI.Image inSprite, bool bDefaultEmpty = true)
	{
		if( inSprite == null )
			return;
		
		inSprite.sprite = bDefaultEmpty ? EmptySprite : BlackSprite;
		
		StartCoroutine(BuildSetMapSprite(inSpriteName, inMapName, (outSprite) =>
		                                 {
			if (outSprite != null)
			{
				inSprite.sprite = outSprite;
			}
		}));
	}

	/// <summary>
	/// 批次讀取圖片後再 call back
	/// </summary>
	public IEnumerator ProcessLoadSprite( List<string> spriteList, E_BundleKind inKind, System.Action callback )
	{
		// Sprites load one after another; each callback sets the flag, even with a null sprite,
		// and the loop then moves to the next.
		bool bSuccess = false;
		for( int i = 0; i < spriteList.Count; i++ )
		{
			bSuccess = false;
			// The loaded sprites are discarded, and only completion is tracked.
			StartCoroutine( BundleSetSprite( spriteList[i], inKind, (Sprite outSprite) => { bSuccess = true; } ) );
			
			// An empty list skips the loop, so the callback runs at once.
			while( !bSuccess )
				yield return new WaitForEndOfFrame();
		}
		
		if( callback != null )
			callback();
	}

	// 畫面出現黑圖時都是因為 inGameObject 內的 sharedMateral 沒有assign shader 所致
	// 改完table 把圖片重載過 shader 應該就會正常了
	static public void ReAssignShader( GameObject inGameObject )
	{
		// GetComponentsInChildren without arguments skips inactive children.
		if( inGameObject != null )
		{
			Renderer[] renderers = inGameObject.GetComponentsInChildren<Renderer>();
			for( int i = 0; i < renderers.Length; i++ )
			{
				if( renderers[i].sharedMaterial == null )
				{
					Debug.LogWarning( "Renderer have no material: " + renderers[i].name );
					continue;
				}
				
				string shaderName = renderers[i].sharedMaterial.shader.name;
				// Looks the shader up again by its own name and assigns it to the shared material,
				// which changes every object using that material.
				Shader shader = Shader.Find( shaderName );
				if( shader != null )
				{		
					renderers[i].sharedMaterial.shader = shader;
				}
				else
				{
					Debug.LogWarning( "unable to refresh shader: " + shaderName + " in material " + renderers[i].name );
				}
			}
		}
	}

	/// <summary>
	/// 前提固定是放在 tables 資料夾之下
	/// 
	/// 透過 bundle or resource 讀取 table
	/// </summary>
	public void GetTableDatasAsync( string[] inFileNames, System.Action<List<TextAsset>> inCallback )
	{
		// This checks AssetBundleManager's flag, not this component's GameDataNoBundle field.
		if(AssetBundleManager.IsGameDataNoBundle)
		{
			List<TextAsset> result = new List<TextAsset>();
			foreach(var file in inFileNames)
			{
				string path = "Tables/" + file;
				TextAsset asset = Resources.Load(path) as TextAsset;
				// Missing files are dropped, so the list can be shorter than inFileNames and its
				// indices may not line up with them. This path calls back synchronously.
				if(asset != null)
				{
					result.Add(asset);
				}
			}
			if(inCallback != null) inCallback(result);
		}
		else
		{
			// The bundle path always reads from the "tables" bundle and calls back later from a
			// coroutine.
			StartCoroutine(ProcessBundleLoadDataFiles(inFileNames, (inAssets)=>
			                                          {
				if(inCallback != null) inCallback(inAssets);	
			}
			                                          ));
		}
	}

	protected IEnumerator ProcessBundleLoadDataFiles(string[] inFileNames, System.Action<List<TextAsset>> inCallback)
	{
		List<TextAsset> result = new List<TextAsset>();
		foreach(var file in inFileNames)
		{
			// Files load in input order, one at a time. An asset missing from a loaded request is
			// added as null. A file whose request could not be made adds nothing.
			yield return StartCoroutine(BundleLoadDataFile("tables", file, (inAsset)=>
			                                               {
				result.Add(inAsset);
			}
			                                               ));
		}

		if( inCallback != null ) inCallback(result);
	}

	public void GetTableDataAsync( string inFileName, System.Action<TextAsset> inCallback )
	{
		TextAsset result = null;

		if( AssetBundleManager.IsGameDataNoBundle )
		{
			string resourcePath = "Tables/" + inFileName;
			result = Resources.Load(resourcePath) as TextAsset;
			if( inCallback != null ) inCallback( result );
		}
		else
		{
			// The coroutine comes from GameBundle but runs on this instance; inCallback goes
			// through unchecked.
			StartCoroutine( GameBundle.BundleLoadDataFile( "tables", inFileName, inCallback ) );
		}
	}

	public bool IsTableBundleList( E_BundleKind inKind )
	{
		// With game data outside bundles, no kind is treated as a table bundle.
		if( GameDataNoBundle )
			return false;

		string fileName = inKind.ToString().ToLower();
		return TableBundleList.Contains( fileName );
	}

	/// <summary>
	/// A voice saved in PlayerPrefs wins over the field; the field is used only when the key is
	/// absent.
	/// </summary>
	public eVoiceKind MyVoiceKind
	{
		get
		{
			//最後一個沒存到作為狀態
			if (PlayerPrefs.HasKey(LastSelectVoiceKey))
				return (eVoiceKind)PlayerPrefs.GetInt(LastSelectVoiceKey);
			else
				return VoiceKind;
		}
		// Saves the choice to PlayerPrefs and updates VoiceKind. AssetBundleManager.ActiveVariants
		// is not updated here; Initialize sets it from VoiceKind.
		set
		{
			//最後一個沒存到作為狀態
			PlayerPrefs.SetInt(LastSelectVoiceKey, (int)value);
			VoiceKind = value;
		}
	}

	public static eVoiceKind NowVoiceKind 
	{
		get 
		{
			// Before any ManagerBundle has run Init, this reports eVoiceKind.TW.
			if( ManagerBundle.GameBundle != null )
				return ManagerBundle.GameBundle.MyVoiceKind;
			else
				return eVoiceKind.TW;
		}
	}
}
