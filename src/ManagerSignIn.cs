/*
 * Runs the sign-in scene from saved session to entering the game. Start waits for SignInEntry to
 * finish its login config, then logs in through ZalvaLiaFramework, but only if a saved session
 * exists. A successful login requests the server list, which stores the token, the account
 * credentials and the chosen server in m_TempServerInfo. Tap to start sets the server host and
 * initialises asset bundles, then either creates a team or signs in. Both paths end in
 * SyncPlayerData, whose GoGame callback either offers to resume a battle or waits for data and
 * loads the main scene. A token-expired error from either call loops back to a new server-list
 * request.
 */
using System.Collections;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// login 連線
/// </summary>
public class ManagerSignIn : MonoBehaviour
{
    /// <summary>
    /// Server error code from create-player or sign-in responses that makes the flow request the
    /// server list again to get a fresh token.
    /// </summary>
    public const int TokenExpireErrorCode = 2047;
    /// <summary>
    /// Error code from the server-list request that shows the server error box, with OpenAppUrl as
    /// its action, and re-enables the login button.
    /// </summary>
    public const int NeedUpdateAppErrorCode = 2010;

    [Header("App Store Url")]
    public string iOSUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
    /// <summary>
    /// Opened by OpenAppUrl when the Android IAP type is Google.
    /// </summary>
    public string AndroidUrl = "market://details?id=YOUR_PACKAGE_NAME";
    /// <summary>
    /// Opened by OpenAppUrl for every other Android IAP type.
    /// </summary>
    public string WebUrl = "http://site.example/sp/sp_site.html";

    /// <summary>
    /// Team name picked in the nickname panel and sent by SendCreateTeamToServer; it is emptied
    /// when the account is cleared.
    /// </summary>
    private string TempName = string.Empty;
    /// <summary>
    /// PlayerPrefs key that stores "&lt;server order&gt;_&lt;player id&gt;" of the last signed-in
    /// player, so LoadPlayerPrefs can tell when a different player signs in.
    /// </summary>
    private const string LastLoginPlayerIDKey = "LastLoginPlayerID";

    /// <summary>
    /// Account data
    /// </summary>
    public AccountData m_Account;
    public Button GuestTapStartButton;
    public Button FacebookTapStartButton;
    public Button ClearAccountButton;
    public Button TapToStartButton;
    public Button ZalvaliaButton;
    public Button FindMyAccountButton;
    public Text TextPlayerId;
    /// <summary>
    /// Server status widget that is reset and shown while the server list is requested, then filled
    /// with the current or picked server; every use checks it for null.
    /// </summary>
    public UGui.ServerStatusUI ServerUI;
    /// <summary>
    /// Copied from the server-list response and forced true after a team is created; when true,
    /// SyncPlayerData reports NewRole and the server list panel opens by itself.
    /// </summary>
    [HideInInspector]
    public bool IsNewAccount = false;
    /// <summary>
    /// Last successful server-list response, set only in SendRequestServerList's callback. Tap to
    /// start, ProcessAssetDownload, SyncPlayerData and LoadPlayerPrefs read its MyServerInfo, so
    /// they rely on a response already being held.
    /// </summary>
    private ResponseServerList m_TempServerInfo;
    //create character info
    private int TempGender;
    /// <summary>
    /// Gender and avatar code picked in the nickname panel, sent along with TempName.
    /// </summary>
    private int TempPictureCode;
    /// <summary>
    /// The "state" object from the sign-in payload; ProcessAllReady reads it to decide whether to
    /// offer to resume a battle.
    /// </summary>
    private JSONObject mBattleJson;

    #region Implement Monobehaviour Interface

    // Use this for initialization
    void Start()
    {
        // Analytics is initialised before this class logs any screen or event.
        GoogleAnalyticsSingleton.Instance.Initialize();
        GoogleAnalyticsSingleton.Instance.LogScreen();
        ResetLoginButton();
        // Auto login runs as a coroutine because it must wait for SignInEntry's config.
        StartCoroutine(ProcessAutoRequest());
    }

    void OnDestroy()
    {
        m_TempServerInfo = null;
        mBattleJson = null;
    }

    void Awake()
    {
        // Awake runs before Start, so m_Account is loaded before ProcessAutoRequest reads its
        // session.
        m_Account = AccountHelper.Load();
    }

    #endregion Implement Monobehaviour Interface

    #region Private Interface

    private void InitCallback()
    {
        Debug.Log("Failed to Initialize the Facebook SDK");
    }

    private void OnHideUnity(bool isGameShown)
    {
        // Time scale 0 freezes scaled time while the game is hidden; 1 restores normal speed.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    private IEnumerator ProcessAutoRequest()
    {
        //wait framework init
        var ZalvaLia = Util.FrameworkManager.GetFramework<ZalvaLiaFramework>();
        // Without a SignInEntry, auto login stops here; the Zalvalia button path still works.
        var entry = FindObjectOfType<SignInEntry>();
        if (entry == null)
        {
            Debug.LogError("SignInEntry not found");
            yield break;
        }
        //config
        while (entry.IsLoginConfigFinished == false)
        {
            // Polls once per frame until the login config is done.
            yield return new WaitForEndOfFrame();
        }
        // With no stored session the player must press the Zalvalia button instead.
        if (string.IsNullOrEmpty(m_Account.ZalvaLiaSession))
            yield break;
        ZalvaLiaLogin();
    }

    #endregion Private Interface

    #region Implement UIButton Event

    public void OnButtonClearAccountClick()
    {
        // The success message is shown first; the wipe that follows runs right away and does not
        // wait for the box.
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        UGui.MessageBox.ShowMessage(
            LocalizeManager.Instance.GetMessage("System_RemoveAccount"),
            LocalizeManager.Instance.GetMessage("System_RemoveAccountSuccess"));
        UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
        // DeleteAll also removes LastLoginPlayerID and, in PlayerPrefs save mode, the "eventCache"
        // key, so in that mode the check below finds no cache.
        PlayerPrefs.DeleteAll();
        Caching.CleanCache();
        // The account in memory is reset as well, so the next login does not reuse the old
        // credentials.
        m_Account.Reset();
        TempName = string.Empty;
        if (ManagerTempInfo.Temp.EventCache.CacheExist())
        {
            ManagerTempInfo.Temp.EventCache.ClearCache();
            Debug.Log("EventCache has been cleared!");
        }
        else { Debug.Log("No EventCache exist!"); }
        ManagerTempInfo.Temp.NewBattleCache.Clear();
        ResetLoginButton();
    }

    public void OnFackbookLoginButtonClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        // Sets the account type and shows the signing-in loading panel with the login buttons
        // hidden.
        m_Account.AccountType = eAccountType.Facebook;
        UGui.LoadingPanel loaded = UGui.CanvasControl.Instance.ShowPanel<UGui.LoadingPanel>("UGuiPrefabs/LoadingPanel");
        loaded.Refresh(UGui.LoadingParam.SigninParam);
        SetLoginButtonActive(false);
    }

    public void OnGuestLoginButtonClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        // Guest play marks the account FastPlay and requests the server list with the current
        // m_Account.
        m_Account.AccountType = eAccountType.FastPlay;
        SetLoginButtonActive(false);
        SendRequestServerList();
    }

    public void OnButtonZalvaliaClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        ZalvaLiaLogin();
    }

    private void ZalvaLiaLogin()
    {
        Debug.Log("Signin ZalvaLiaLogin");
        var ZalvaLia = Util.FrameworkManager.GetFramework<ZalvaLiaFramework>();
        // The framework reports back through one of the two handlers below.
        ZalvaLia.Login(ReceviceLoginSuccess, ReceiveLoginFailed);
    }

    private void ReceviceLoginSuccess(AccountData inData)
    {
        // m_Account is replaced by a clone of the received data, and that clone is what the
        // server-list request sends.
        m_Account = inData.Clone();
        SetLoginButtonActive(false);
        SendRequestServerList();
    }

    private void ReceiveLoginFailed(string inDescription)
    {
        // Shows the Zalvalia button again so the player can retry; an empty description falls back
        // to a fixed text.
        SetLoginButtonActive(true);
        UGui.MessageBox.ShowMessage(UGui.MessageBox.E_MessageBoxTitle.Warning, string.IsNullOrEmpty(inDescription) ? "Error login failed" : inDescription);
    }

    /// <summary>
    /// At option menu button exit clicked.
    /// </summary>
    public void OnButtonOptionSettingClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        UGui.CanvasControl.Instance.ShowPanel<UGui.OptionPanel>("UGuiPrefabs/OptionPanel");
    }

    #endregion Implement UIButton Event

    #region Private Functions

    /// <summary>
    /// Resets the login button.
    /// </summary>
    public void ResetLoginButton()
    {
        // Starting layout: only the Zalvalia button is shown, and the server widget and
        // tap-to-start stay hidden until a server list arrives.
        UGui.UIHelper.SetActive(ServerUI, false);
        UGui.UIHelper.SetActive(TapToStartButton, false);
        bool haveAccount = AccountHelper.HaveAccount;
        UGui.UIHelper.SetActive(FacebookTapStartButton, false);
        UGui.UIHelper.SetActive(GuestTapStartButton, false);
        UGui.UIHelper.SetActive(ZalvaliaButton, true);
        UGui.UIHelper.SetActive(ClearAccountButton, false);
        UGui.UIHelper.SetActive(FindMyAccountButton, false);
    }

    private void SetLoginButtonActive(bool bActive)
    {
        // Only the Zalvalia button follows bActive; the guest, Facebook, clear and find-account
        // buttons stay hidden either way.
        UGui.UIHelper.SetActive(GuestTapStartButton, false);
        UGui.UIHelper.SetActive(FacebookTapStartButton, false);
        UGui.UIHelper.SetActive(ZalvaliaButton, bActive);
        UGui.UIHelper.SetActive(ClearAccountButton, false);
        UGui.UIHelper.SetActive(FindMyAccountButton, false);
    }

    private void OpenAppUrl()
    {
        if (Iap.IapSetting.Instance.AndoridIapType == Iap.EAndroidIapType.Google)
        {
            Application.OpenURL(AndroidUrl);
        }
        else
        {
            Application.OpenURL(WebUrl);
        }
    }

    private void SyncPlayerData(JSONObject inJson)
    {
        // Server time is set first, before any save data is applied.
        if (inJson.HasField("server_time"))
        {
            Util.DateTimeHelper.SetServerTime(inJson.GetStrValue("server_time"));
        }

        // The token from sign-in or create-player replaces the one from the server list.
        ManagerMain.GameMain.Token = inJson.GetStrValue("token");
        ManagerMain.GameMain.PlayerID = inJson.GetStrValue("playerId");

        ManagerSave.GameSave.SetPlayerInfo(inJson);
        ManagerSave.GameSave.SetCharacters(inJson);
        ManagerSave.GameSave.SetCharacterFragments(inJson);
        ManagerSave.GameSave.SetEquips(inJson);
        ManagerSave.GameSave.SetItems(inJson);
        ManagerSave.GameSave.SetMaterials(inJson);
        ManagerSave.GameSave.SetShopItems(inJson);
        ManagerSave.GameSave.SetTeams(inJson);
        ManagerSave.GameSave.SetPvpTeams(inJson);
        ManagerSave.GameSave.SetUseItem(inJson);
        ManagerSave.GameSave.SetTickets(inJson);
        ManagerSave.GameSave.SetMail(inJson);
        ManagerSave.GameSave.SetServerDefaultMap(inJson);
        ManagerSave.GameSave.SetCosplay(inJson);
        ManagerSave.GameSave.SetToys(inJson);
        ManagerSave.GameSave.SetDecorations(inJson);
        ManagerSave.GameSave.SetPlayerFriends(inJson);
        ManagerSave.Flags.SetAllFlag(inJson);

        // Runs after all save setters and before GoGame, and reads m_TempServerInfo's server
        // order.
        LoadPlayerPrefs();


        if (IsNewAccount)
        {
            // New accounts report NewRole to the framework before GoGame.
            Util.FrameworkManager.GetFramework<ZalvaLiaFramework>().NewRole(
                ManagerSave.Player.PlayerName,
                ManagerSave.Player.PlayerID);
        }

        var serverInfo = m_TempServerInfo.MyServerInfo;
        // The server order is sent as a string, and ProcessAllReady is the callback that continues
        // the flow.
        Util.FrameworkManager.GetFramework<ZalvaLiaFramework>().GoGame(
            ManagerSave.Player.PlayerName,
            ManagerSave.Player.PlayerID,
            "1",
            serverInfo.Order.ToString(),
            ProcessAllReady
            );

        if (inJson.HasField("state"))
        {
            mBattleJson = inJson["state"];
        }

        ManagerMain.IsReady = true;
        ManagerSave.IsReady = true;
    }

    /// <summary>
    /// On failure, shows a warning whose action reloads the game. On success, a battle state whose
    /// "state" field is 0 leads to the resume prompt; a missing state or any other value leads to
    /// AllReady. For example, {"state":0} resumes and {"state":1} goes to the main game.
    /// </summary>
    public void ProcessAllReady(bool bSuccesss, string inMsg)
    {
        Debug.Log("ManagerSignIn ProcessAllReady: " + bSuccesss + inMsg);

        if (!bSuccesss)
        {
            UGui.MessageBox.ShowMessage(UGui.MessageBox.E_MessageBoxTitle.Warning, string.IsNullOrEmpty(inMsg) ? LocalizeManager.Instance.GetMessage("LoginFailed") : inMsg, ManagerMain.GameMain.ReloadGame);
            return;
        }
        if (!ReferenceEquals(mBattleJson, null) && mBattleJson.GetIntValue("state") == 0)
        {
            UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
            ConfirmContinueBattle(mBattleJson);
        }
        else
        {
            StartCoroutine(AllReady());
        }
    }
    public void ConfirmContinueBattle(JSONObject inBattleCache)
    {
        // The battle and event caches are loaded before the choice, so both ToBattle and ToMenu
        // find them filled.
        ManagerTempInfo.Temp.NewBattleCache.SetCache(inBattleCache);
        ManagerTempInfo.Temp.NewBattleCache.NewBattleBeginCache(inBattleCache);
        ManagerTempInfo.Temp.NewBattleCache.LoadLocalCache();
        ManagerTempInfo.Temp.EventCache.LoadCache();

        // If tutorial MainPart2 or MainPart3 is not finished, the battle resumes without asking.
        if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart2) || !Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart3))
        {
            ToBattle();
        }
        else
        {
            UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), LocalizeManager.Instance.GetMessage("Battle_LoginContinue"), delegate(bool ret)
            {
                if (ret)
                {
                    ToBattle();
                }
                else
                {
                    ToMenu();
                }
            }, null);
        }
    }

    IEnumerator AllReady()
    {
        // Checks every 0.2 s until ManagerData is ready, then sends timer-reward notifications,
        // loads tip icons and runs the map event lottery before changing to MainGame.
        while (ManagerData.IsReady == false)
        {
            yield return new WaitForSeconds(0.2f);
        }

        NotificationHelper.SendAllTimerReward(ManagerData.GetAllTimerReward());
        ManagerData.GameData.LoadTipIcons();
        ManagerMain.GameMain.CheckMapEventLottery(() =>
        {
            ManagerMain.GameMain.ChangeScene(E_Scene.MainGame);
        });
    }

    public void ToBattle()
    {
        ContinueBattle(true);
    }

    public void ToMenu()
    {
        ContinueBattle(false);
    }

    public void ContinueBattle(bool _continue)
    {
        // ContinueClick is always true, so the else-if branch below is simply the _continue ==
        // true case.
        bool ContinueClick = true;
        NotificationHelper.SendAllTimerReward(ManagerData.GetAllTimerReward());

        if (!_continue)
        {
            // Declining the resume clears both caches, re-initialises the event cache and asks the
            // server to advance the wave to NexStage; the main game loads only in that request's
            // callback.
            ManagerTempInfo.Temp.NewBattleCache.Clear();
            ManagerTempInfo.Temp.EventCache.ClearCache();
            ManagerTempInfo.Temp.EventCache.Init();

            JSONObject jInput = new JSONObject();
            jInput.AddField("type", (int)eBattleWaveType.NexStage);

            ManagerConnect.Battle.BattleSetWave(jInput, delegate(JSONObject callback)
            {
                Debug.Log("BattleSetWave callback: " + callback);

                StartCoroutine(AllReady());
            });
        }
        else if (_continue == ContinueClick)
        {
            // Resuming syncs the map from the cached scenery name and starts the battle scene with
            // the cached battle id and difficulty.
            ManagerConnect.SyncEnterMap.SyncMapInfo(ManagerTempInfo.Temp.EventCache.SceneryName);
            int _battleID = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty _difficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            BattlePrepareHelper.BattleStartChangeScene(_battleID, _difficulty);
        }
    }

    private void LoadPlayerPrefs()
    {
        string lastLoginID = PlayerPrefs.GetString(LastLoginPlayerIDKey, string.Empty);
        // Example: server order 3 and player "abc" give "3_abc".
        string ID = m_TempServerInfo.MyServerInfo.Order.ToString() + "_" + ManagerSave.Player.PlayerID;
        // Only a different, non-empty previous id clears tutorial prefs and the three per-player
        // keys; a first login on the device keeps them.
        if (!string.IsNullOrEmpty(lastLoginID) && !lastLoginID.Equals(ID))
        {
            ManagerSave.Player.ClearTutorialPlayerPrefs();
            if (PlayerPrefs.HasKey(UGui.MainGameBasePanel.strWhoComingPref))
                PlayerPrefs.DeleteKey(UGui.MainGameBasePanel.strWhoComingPref);
            if (PlayerPrefs.HasKey(SearchFriendPage.strFriendSearchPref))
                PlayerPrefs.DeleteKey(SearchFriendPage.strFriendSearchPref);
            if (PlayerPrefs.HasKey("BookOpen"))
                PlayerPrefs.DeleteKey("BookOpen");

        }
        PlayerPrefs.SetString(LastLoginPlayerIDKey, ID);

        // Per-player "new" and favourite marks are loaded after the id check, so a switched player
        // does not inherit the cleared keys.
        ManagerSave.Player.LoadNewEquips();
        ManagerSave.Player.LoadNewItems();
        ManagerSave.Player.LoadNewMaterials();
        ManagerSave.Player.LoadNewShopItems();
        ManagerSave.Player.LoadFavoriteCharacter();
        ManagerSave.Player.LoadFavoriteEquip();
        ManagerSave.Player.LoadFavoriteItem();
        ManagerSave.Player.LoadFavoriteMix();
        ManagerSave.Player.LoadNewCharacter();
    }

    public void SendRequestServerList()
    {
        if (ServerUI != null)
        {
            ServerUI.Reset();
            ServerUI.gameObject.SetActive(true);
        }
        // Sends m_Account and the game version; every outcome is handled in this callback.
        ManagerConnect.Login.RequestServerList(m_Account, ManagerMain.GameMain.GameVersion, delegate(bool ret, ResponseServerList inResponse, NetworkError inError)
        {
            // Checked before ret, so an update-required error always gets the store prompt.
            if (inError.Code == NeedUpdateAppErrorCode)
            {
                UGui.MessageBoxHelper.ShowServerErrorCode(inError.Code, OpenAppUrl);
                SetLoginButtonActive(true);
                return;
            }

            if (!ret)
            {
                SetLoginButtonActive(true);
                return;
            }
            // On success the token is stored and tap-to-start is shown; the account is then
            // updated and saved.
            inResponse.SetupPlayerTeam();
            ManagerMain.GameMain.Token = inResponse.MyToken;
            UGui.UIHelper.SetActive(GuestTapStartButton, false);
            UGui.UIHelper.SetActive(FacebookTapStartButton, false);
            UGui.UIHelper.SetActive(TapToStartButton, true);
            IsNewAccount = inResponse.IsNewAccount;

            // Empty credentials in the response keep the ones already held.
            if (!string.IsNullOrEmpty(inResponse.MyAccount))
            {
                m_Account.AccountID = inResponse.MyAccount;
            }
            if (!string.IsNullOrEmpty(inResponse.MyPassword))
            {
                m_Account.AccountPassword = inResponse.MyPassword;
            }
            AccountHelper.Save(m_Account);

            // update server
            m_TempServerInfo = inResponse;
            var serverInfo = m_TempServerInfo.MyServerInfo;
            if (ServerUI != null && serverInfo != null)
            {
                ServerUI.SetData(serverInfo);
            }

            // New accounts are shown the server picker right away, and the panel opens only when
            // there are at least two servers.
            if (IsNewAccount)
            {
                ShowServerListPanel();
            }
        });
    }

    public void OnServerCheckClicked()
    {
        // Does nothing until a server list is held or when it has fewer than two servers.
        if (m_TempServerInfo == null || m_TempServerInfo.ServerList.Count <= 1)
            return;

        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        ShowServerListPanel();
    }

    private void ShowServerListPanel()
    {
        if (m_TempServerInfo == null || m_TempServerInfo.ServerList.Count <= 1)
            return;
        UGui.ServerListPanel loaded = UGui.CanvasControl.Instance.ShowPanel<UGui.ServerListPanel>("UGuiPrefabs/ServerListPanel");

        if (loaded != null)
        {
            var serverInfo = m_TempServerInfo.MyServerInfo;
            loaded.Refresh(m_TempServerInfo.ServerList,serverInfo, delegate(ServerStatusInfo callback)
            {
                // Picking a server stores its Order in ServerNumberLastTime and shows it in
                // ServerUI.
                m_TempServerInfo.ServerNumberLastTime = callback.Order;
                if (ServerUI != null)
                {
                    ServerUI.SetData(callback);
                }
            });
        }
    }

    public void OnButtonTapToStartClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        // Needs m_TempServerInfo to be set; a null MyServerInfo triggers a new server-list request
        // instead of starting.
        var serverInfo = m_TempServerInfo.MyServerInfo;
        if (serverInfo == null)
        {
            Debug.LogError("TapToStart failed: no server info");
            SendRequestServerList();
            return;
        }
        // The picked server's host becomes the game server address used by later requests.
        ManagerMain.GameMain.GameServerIp = serverInfo.host;


        StartCoroutine(ProcessAssetDownload());
    }

    private IEnumerator ProcessAssetDownload()
    {
        // 資產連線
        if (!ManagerData.IsReady)
            yield return StartCoroutine(ManagerBundle.GameBundle.Initialize());
        //stop if error
        if (AssetBundles.AssetBundleManager.bError)
        {
            // A bundle error ends the flow with a retry message; the player taps start again.
            UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
            UGui.MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_UpdateGameData"),
                                            LocalizeManager.Instance.GetMessage("System_UpdateFailPleaseRetry"));
            yield break;
        }
        while (ManagerData.IsReady == false)
            yield return new WaitForEndOfFrame();

        var serverInfo = m_TempServerInfo.MyServerInfo;
        // A server with no team name means the player has none yet, so the nickname panel opens
        // and sign-in waits for team creation.
        if (string.IsNullOrEmpty(serverInfo.TeamName))
        {
            UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
            SendRequestServerList();
            ShowCreateTeamPanel();
            yield break;
        }

        ProcessSignin();
    }

    private void ShowCreateTeamPanel()
    {
        UGui.CreateNickNamePanel createNickNameUI =
            UGui.CanvasControl.Instance.ShowPanel<UGui.CreateNickNamePanel>("UGuiPrefabs/CreateNickNamePanel");
        if (createNickNameUI != null)
        {
            createNickNameUI.Refresh(delegate(UGui.CreateTeamData callback)
            {
                // The panel's choices are kept in the temp fields and sent at once.
                TempName = callback.TeamName;
                TempGender = callback.Gender;
                TempPictureCode = callback.IconCode;
                SendCreateTeamToServer();
            });
        }
    }

    private void SendCreateTeamToServer()
    {
        GoogleAnalyticsSingleton.Instance.LogEvent(new EventHitBuilder()
                                .SetEventCategory(eTrackerEvent.SignIn.ToString())
                                .SetEventAction("CreateAccount"));
        // Request shape: {"token":..., "playerinfo":{"new_name":..., "gender":..., "avatar":...}}.
        JSONObject json = new JSONObject();
        json.AddField("token", ManagerMain.GameMain.Token);
        json.AddField("playerinfo", new JSONObject());
        json["playerinfo"].AddField("new_name", TempName);
        json["playerinfo"].AddField("gender", TempGender);
        json["playerinfo"].AddField("avatar", TempPictureCode);

        ManagerConnect.Login.DoCreateNewPlayer(json, delegate(JSONObject _value)
        {
            string ErrorTitle = LocalizeManager.Instance.GetMessage("ServerTitle_1006");
            // When the check fails, its retry action reopens the nickname panel; a token-expired
            // error also requests the server list again.
            if (ManagerInfo.ServerCallbackCheck(ErrorTitle, _value, delegate()
                {
                    ShowCreateTeamPanel();
                }) == false)
            {
                NetworkError errorData = ManagerInfo.CheckNetworkError(_value);

                if (errorData.Code == TokenExpireErrorCode)
                {
                    SendRequestServerList();
                }
                return;
            }
            // Creation returns the full player payload, so it goes straight to SyncPlayerData as a
            // new account.
            IsNewAccount = true;
            SyncPlayerData(_value);
        });
    }
    private void ProcessSignin()
    {
        Debug.Log("ProcessSignin");
        GoogleAnalyticsSingleton.Instance.LogEvent(new EventHitBuilder()
                        .SetEventCategory(eTrackerEvent.SignIn.ToString())
                        .SetEventAction(m_Account.AccountType.ToString()));
        // The loading panel stays up during sign-in and is hidden only on failure or by later
        // steps.
        var uiPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.LoadingPanel>("UGuiPrefabs/LoadingPanel");
        if (uiPanel != null)
        {
            uiPanel.Refresh(UGui.LoadingParam.SigninParam);
            uiPanel.SetDescription(LocalizeManager.Instance.GetMessage("Loading_LoadScene"));
        }
        JSONObject json = new JSONObject();
        json.AddField("token", ManagerMain.GameMain.Token);

        ManagerConnect.Login.DoSignIn(json, delegate(JSONObject _json)
        {
            string ErrorTitle = LocalizeManager.Instance.GetMessage("ServerTitle_2017");

            // A failed check hides loading; a token-expired error requests a new token through the
            // server list.
            if (!ManagerInfo.ServerCallbackCheck(ErrorTitle, _json))
            {
                UGui.CanvasControl.Instance.HidePanel<UGui.LoadingPanel>();
                NetworkError errorData = ManagerInfo.CheckNetworkError(_json);

                if (errorData.Code == TokenExpireErrorCode)
                {
                    SendRequestServerList();
                }
                return;
            }
            SyncPlayerData(_json);
        });
    }

    public void OnButtonFindMyAccountFastClicked()
    {
        UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);
        UGui.FindAccountFastPanel loaded = UGui.CanvasControl.Instance.ShowPanel<UGui.FindAccountFastPanel>("UGuiPrefabs/FindAccountFastPanel");
        if (loaded != null)
        {
            // Only a found account reloads the saved account and requests the server list;
            // cancelling changes nothing.
            loaded.Refresh(delegate(bool ret)
            {
                if (ret)
                {
                    m_Account = AccountHelper.Load();
                    SendRequestServerList();
                }
            });
        }
    }

    #endregion Private Functions
}
