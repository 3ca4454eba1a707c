/*
 * Runs the first scene. It shows the logos and downloads the login configuration, then waits for
 * the download before finishing the logo sequence. Start drives the order. It sends the request,
 * waits for the scene, and hides the first logo. It then polls IsFinishRequest, plays the pet
 * animation and fade, and ends in OnLogoClose. ProcessIsNewServer sets IsFinishRequest only after
 * a successful download and parse. On failure it retries through a message box, so the logo
 * sequence waits until a download succeeds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using AssetBundles;
using static ManagerBundle;
using Util;
using UGui;
using Obrivel;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Frame control. For first frame load.
/// </summary>
public class SignInEntry : MonoBehaviour
{
    private static Action ShowUpdateMessageCallback2;

    // Control
    public bool SkipLogo;                   // Skip logo forever
    public bool SkipGetLoginConfig;         // Skip connect server
    public bool SkipSystemLock;             // Skip system lock

    // Logo
    public float WaitTelsaLiaTime = 0.5f;                 // Wait from soft star logo show
    public float WaitLogoTime = 0.7f;                     // Wait from connection finished
    public float FadeOutTime = 0.3f;                      // Logo fade out time
    public GameObject TelsaliaLogo;
    public GameObject MarsLogo;
    public GameObject AudioObject;
    public Image LogoImage;
    public CanvasGroup LogoGroup;
    public DOTweenAnimation PetTrick;

    // Network
    private bool IsFinishRequest;

    private void Awake()
    {
        Input.multiTouchEnabled = false;

        if (SkipLogo == false)
        {
            UIHelper.SetActive(MarsLogo, true);
            UIHelper.SetActive(TelsaliaLogo, true);
        }

        if (SkipSystemLock)
            SystemSwitchHelper.ByPassLock = true;

        // Destroy origin manager
        FrameworkManager.Destroy();
        // Removes existing framework managers, then creates LocalizeManager fresh for this scene.
        FrameworkManager.GetFramework<LocalizeManager>();
    }

    private IEnumerator Start()
    {
        // Starts the download before the scene-load wait, so it runs alongside the first logo.
        SendIsNewServerRequest();

        RegisterNotification();

        Scene scene = SceneManager.GetActiveScene();
        while (scene.isLoaded == false)
            yield return new WaitForEndOfFrame();

        // With SkipLogo the request flag isn't awaited, so the configuration may still be loading
        // when the login music and language panel appear.
        if (SkipLogo)
        {
            OnLogoClose();
            yield break;
        }

        yield return new WaitForSeconds(WaitTelsaLiaTime);
        UIHelper.SetActive(TelsaliaLogo, false);

        while (IsFinishRequest == false)
            yield return new WaitForEndOfFrame();

        PlayPetTrick();

        yield return new WaitForSeconds(WaitLogoTime);
        PlayLogoFade();

        yield return new WaitForSeconds(FadeOutTime);

        OnLogoClose();
    }

    private void PlayPetTrick()
    {
        Singleton<AudioSingleton>.Instance.Play(AudioObject, 0, 1);

        if (PetTrick != null)
        {
            PetTrick.DOPlayForward();
            Vector3 trickPos = PetTrick.transform.localPosition;
            // Moves the pet to a random x between -300 and 300 in local units.
            trickPos.x = UnityEngine.Random.Range(-300f, 300f);
            PetTrick.transform.localPosition = trickPos;
        }
    }

    private void PlayLogoFade()
    {
        if (LogoGroup != null)
        {
            LogoGroup.DOFade(0, FadeOutTime).SetEase(Ease.OutSine);
        }
    }

    private void OnLogoClose()
    {
        UIHelper.SetActive(TelsaliaLogo, false);
        UIHelper.SetActive(MarsLogo, false);

        // Call BGM
        {
            Singleton<AudioSingleton>.Instance.PlayBGM(ZalviMex.InfoSP.MusicLogin, true, true);
        }
        // first time choose language
        if (!PlayerPrefs.HasKey("FirstLanguageSetting"))
        {
            LanguagePanel panel = CanvasControl.Instance.ShowPanel<LanguagePanel>("UGuiPrefabs/LanguagePanel");
            panel.Refresh();
            panel.CloseCallback = delegate
            {
                PlayerPrefs.SetInt("FirstLanguageSetting", 1);
            };
        }
    }

    private void SendIsNewServerRequest()
    {
        // Skipping keeps the current URLs, marks the request as finished, and loads language
        // settings from local data.
        if (SkipGetLoginConfig)
        {
            ManagerMain.GameMain.IsUrlChanged = false;
            IsFinishRequest = true;
            LocalizeManager.Instance.ReadLanguageSettingLocal();
            return;
        }

        IsFinishRequest = false;
        StartCoroutine(ProcessIsNewServer());
    }

    private IEnumerator ProcessIsNewServer()
    {
        WWW www = new WWW(ManagerMain.GameMain.GetCheckNewServerHttp);
        while (www.isDone == false)
            yield return new WaitForEndOfFrame();

        if (www.error != null)
        {
            Debug.LogError(string.Format("Failed downloading new version file from {0}: {1}", www.url, www.error));
            // The message box callback calls SendIsNewServerRequest again. IsFinishRequest stays
            // false meanwhile.
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Server_404"), SendIsNewServerRequest);
            yield break;
        }

        bool useNewIp = false;
        string newIp = string.Empty;
        string newSocket = string.Empty;
        string newBundle = string.Empty;

        ZalviMex.NetworkData.LoginConfigData config = JsonUtility.FromJson<ZalviMex.NetworkData.LoginConfigData>(www.text);

        LocalizeManager.Instance.ReadLanguageSetting(config.LanguageSetting);

        // A client version newer than the server's selects the verify servers; otherwise the game
        // servers are used.
        useNewIp = CompareVersion(config.version);
        newIp = useNewIp ? config.server_verify.account_ip : config.server_game.account_ip;
        newBundle = useNewIp ? config.server_verify.asset_bundle_ip : config.server_game.asset_bundle_ip;

        ManagerInfo.BuhoLog("Config text", useNewIp + "\n" + www.text, ManagerInfo.LogType.Normal);
        ManagerInfo.BuhoLog("Server IP", string.Format("\n{0}\n{1}\n{2}", newIp, newSocket, newBundle), ManagerInfo.LogType.Normal);

        ManagerMain.GameMain.IsUrlChanged = true;
        ManagerMain.GameMain.SwapUrlServerIp = newIp.Trim();

        // An empty bundle address leaves the current asset bundle URL in place. The same holds for
        // each update link below.
        if (string.IsNullOrEmpty(newBundle) == false)
        {
            GameBundle.BundleHttpPosition = newBundle.Trim();
            AssetBundleManager.SetSourceAssetBundleURL(GameBundle.BundleHttpPosition);
        }

        ManagerSignIn signIn = UnityEngine.Object.FindObjectOfType<ManagerSignIn>();

        if (signIn != null)
        {
            if (string.IsNullOrEmpty(config.update_app_link_android) == false)
                signIn.AndroidUrl = config.update_app_link_android;
            if (string.IsNullOrEmpty(config.update_app_link_ios) == false)
                signIn.iOSUrl = config.update_app_link_ios;
            if (string.IsNullOrEmpty(config.update_app_link_other) == false)
                signIn.WebUrl = config.update_app_link_other;
        }

        IsFinishRequest = true;
        yield break;
    }

    public static bool CompareVersion(string inString)
    {
        // Compares against client version 1.0.1, part by part. The first numeric part that differs
        // decides, and the result is true when the client's part is larger. "1.0.0" gives true,
        // while "1.0.1" and "1.1" give false. Missing or non-numeric parts are skipped.
        int[] clientVersion = { 1, 0, 1 };

        string[] tmp1 = inString.Trim().Split('.');

        for (int i = 0, _max = clientVersion.Length; i < _max; ++i)
        {
            int num1 = 0;
            if (tmp1.Length > i && int.TryParse(tmp1[i], out num1) && num1 != clientVersion[i])
                return clientVersion[i] > num1;
        }
        return false;
    }

    public bool IsLoginConfigFinished
    {
        get { return IsFinishRequest; }
    }

    private void RegisterNotification()
    {
    }
}
