/*
 * Connects the game to the ZalvaLia SDK through an agent chosen per runtime platform, which
 * handles login, entering a server, purchases and sharing. Results arrive through the public
 * Receive and OnGDSdk methods. Each outgoing request stores its callback in a field, and the
 * matching result method calls it once and then clears it, so a second request of the same kind
 * made before the first returns replaces the earlier callback. Guarded requests do nothing until
 * the agent reports successful initialization, and a failed initialization quits the application.
 * Login results become NetworkData.AccountData, and the Facebook id is kept to gate the Facebook
 * features.
 */
using System;
using UnityEngine;
using ZalviMex;
using Util;
/// <summary>
/// Filled by JsonUtility, so field names must match the JSON keys; the Its properties return an
/// empty string for a null or empty field.
/// </summary>
[Serializable]
public class ZalvaLiaUserInfo {
	public string currentType;
	public string kEfunfunRoleID;
	public string kEfunfunRoleLevel;
	public string kEfunfunRoleName;
	public string randomPwd;
	public string sessionid;
	public string showid;
	public string showname;
	public string token;
	public string userid;
	public string fbUserID;
	public string ItsToken { get { return string.IsNullOrEmpty(token) ? string.Empty : token; } }
	public string ItsSession { get { return string.IsNullOrEmpty(sessionid) ? string.Empty : sessionid; } }
	public string ItsFb { get { return string.IsNullOrEmpty(fbUserID) ? string.Empty : fbUserID; } }
}
/// <summary>
/// Success means code "1000"; a missing message reads "EMPTY", so callbacks always get some text.
/// </summary>
[Serializable]
public class ZalvaLiaStoreResult {
	public const string Result_Success = "1000";
	public string code;
	public string addpoint;
	public string epoint;
	public string status;
	public string message;
	public string ResultCode { get { return string.IsNullOrEmpty(code) ? string.Empty : code; } }
	public string ResultMessage { get { return string.IsNullOrEmpty(message) ? "EMPTY" : message; } }
}
namespace ZalviMex
{
public class ZalvaLiaFramework : Framework {
	private bool bInitialized = false;
	private DelegateLoginComplete m_LoginEvent = null;
	private DelegateAPIFailed m_LoginFail = null;
	private Action<bool,string> m_CheckServerEvent = null;
	private Action<bool, string> m_StoreEvent = null;
	private string mTempFacebookId = string.Empty;
	public ZalvaLia.BaseGdAgent GdAgent { get; protected set; }
	/// <summary>
	/// The Windows editor uses the Android agent, and the macOS editor and player use the iOS one.
	/// Any other platform gets DefaultGdAgent, so a non-null agent is always returned.
	/// </summary>
	protected ZalvaLia.BaseGdAgent CrateAgent() {
		RuntimePlatform platform = Application.platform;
		switch(platform) {
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.Android:
			return new ZalvaLia.ZalvaLiaAndroid();
        case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			return new ZalvaLiaiOSV3();
		default:
			break;
		}
		return new ZalvaLia.DefaultGdAgent();
	}
	/// <summary>
	/// Cleared so that any SDK result arriving after destruction finds no callback to invoke.
	/// </summary>
	private void OnDestroy()
	{
		m_LoginEvent = null;
		m_LoginFail = null;
		m_StoreEvent = null;
        m_CheckServerEvent = null;
	}
	private void Awake()
	{
		Init();
	}
	private void Init()
	{
		if(bInitialized) return;
		GdAgent = CrateAgent();
		// The handler may fire later. Until it reports success, every guarded request returns
		// early; a failure quits the application instead of retrying.
		GdAgent.InitializeHandler((bool isSuccess) => {
			if(isSuccess) bInitialized = isSuccess;
			else Application.Quit();
		});
	}
    public void Login(DelegateLoginComplete inEvent = null, DelegateAPIFailed inFailed = null)
    {
        // Stored before the readiness check, so if the SDK is not ready they stay pending with no
        // result to fire them, unlike Store, which answers false at once.
        m_LoginEvent = inEvent;
        m_LoginFail = inFailed;
        if (!bInitialized || GdAgent == null)
            return;
        GdAgent.LoginGame();
    }
    public void Logout()
    {
        if (!bInitialized || GdAgent == null)
            return;
        GdAgent.Logout();
    }
    /// <summary>
    /// Reached from the SDK's relogin and logout notifications; outside the sign-in scene it erases
    /// every PlayerPrefs entry before reloading the game.
    /// </summary>
    private void PlayerLogout()
    {
        Debug.Log("ZalvaLia PlayerLogout");
        mTempFacebookId = string.Empty;
        if (!SceneHelper.CheckScene(E_Scene.SignIn))
            PlayerPrefs.DeleteAll();
        ManagerMain.GameMain.ReloadGame();
    }
    private void OnSessionIdOverTime()
    {
    }
    /// <summary>新帳號通知</summary>
    public void NewRole(string inRoleName, string inRoleId){
		if(!bInitialized || GdAgent == null)
			return;
		GdAgent.NewRole(inRoleName, inRoleId);
	}
	/// <summary>開始進入遊戲</summary>
	public void GoGame(string inRoleName, string inRoleId, string inLevel, string inServerId, Action<bool, string> inCallback = null){
        // The agent gets null as its own callback, so only ReceiveGoGameSuccess or
        // ReceiveGoGameFailed can answer inCallback, firing it and then clearing it.
        m_CheckServerEvent = inCallback;
		if(!bInitialized || GdAgent == null)
			return;
		GdAgent.GoGame(inRoleName, inRoleId, inLevel, inServerId, null);
	}
	/// <summary>進入內購</summary>
	public void Store(Action<bool, string> inCallback = null){
		m_StoreEvent = inCallback;
		// When the SDK is not ready, the callback is answered at once with false and then cleared.
		if(!bInitialized || GdAgent == null){
            if(m_StoreEvent != null)
            {
                m_StoreEvent(false, "No initialize");
                m_StoreEvent = null;
            }
			return;
		}
		GdAgent.Pay();
	}
	public void StoreWithProductID(string inProductID, Action<bool, string> inCallback = null){
		// Follows the same readiness rule as Store; the product id goes to SinglePay while
		// m_StoreEvent waits for a store result.
		m_StoreEvent = inCallback;
		if(!bInitialized || GdAgent == null){
            if (m_StoreEvent != null)
            {
                m_StoreEvent(false, "No initialize");
                m_StoreEvent = null;
            }
            return;
		}
		GdAgent.SinglePay(inProductID);
	}
	/// <summary>補單</summary>
	public void CheckPurchase(){
		if(!bInitialized || GdAgent == null)
			return;
		GdAgent.CheckPurchase();
	}
	/// <summary>進入會員中心</summary>
	public void MemberCenter(){
		if(!bInitialized || GdAgent == null)
			return;
		GdAgent.MemberCenter();
	}
	/// <summary>進入客服</summary>
	public void ZalvaliaCs(){
		if(!bInitialized || GdAgent == null)
			return;
		GdAgent.ZalvaliaCs();
	}
	/// <summary>分享功能</summary>
	public void FacebookShare(string inTitle, string inDes, string inImgUrl, string inLinkUrl, Action<bool> isCallback = null){
		if(!bInitialized || GdAgent == null)
			return;
		// Facebook features require a login that supplied a Facebook id; otherwise they return
		// silently with no callback.
		if(!IsFacebookLogin())
			return;
		GdAgent.FacebookShare(inTitle, inDes, inImgUrl, inLinkUrl, isCallback);
	}
	public void FacebookInviteWithFriends(string inTitle, string inDes)
	{
		if(!bInitialized || GdAgent == null)
			return;
		if(!IsFacebookLogin())
			return;
		GdAgent.FacebookInviteWithFriends(inTitle, inDes);
	}
	public void FacebookInviteWithApp(string inDes, string inImgUrl, string inLinkUrl, string inCode) {
		if(!bInitialized || GdAgent == null)
			return;
		if(!IsFacebookLogin())
			return;
		GdAgent.FacebookInviteWithApp(inDes, inImgUrl, inLinkUrl, inCode);
	}
	public bool IsFacebookLogin() {
		return !string.IsNullOrEmpty(mTempFacebookId);
	}
	/// <summary>Line 分享功能</summary>
	public void LineShare(string inDes){
		// Skips the readiness check; Awake sets GdAgent whatever the initialization outcome.
		GdAgent.LineShare(inDes);
	}
	public void ReceiveLoginCallback(string inUserInfo) {
		Debug.Log("ZalvaLia ReceiveLoginCallback");
		// A null parse result ends here without calling either login callback.
		ZalvaLiaUserInfo lUserInfo = JsonUtility.FromJson<ZalvaLiaUserInfo>(inUserInfo);
		if(lUserInfo == null){
			Debug.LogWarning("Json serialize failed.");
			return;
		}
		Debug.Log(string.Format("FbId:{0}", lUserInfo.ItsFb));
		NetworkData.AccountData lAccData = new NetworkData.AccountData();
		lAccData.AccountType = NetworkData.eAccountType.Zalvalia;
		lAccData.ZalvaLiaToken = lUserInfo.ItsToken;
		lAccData.ZalvaLiaSession = lUserInfo.ItsSession;
		lAccData.FacebookId = lUserInfo.ItsFb;
        lAccData.AccountID = string.Empty;
        lAccData.AccountPassword = string.Empty;
        // Kept for IsFacebookLogin; an empty id keeps the Facebook features off, and PlayerLogout
        // clears the id again.
        mTempFacebookId = lUserInfo.ItsFb;
		if(m_LoginEvent != null) {
			m_LoginEvent(lAccData);
			m_LoginEvent = null;
		}
	}
	/// <summary>
	/// The callback fires once and is then cleared, so later failures without a new Login are only
	/// logged.
	/// </summary>
	public void ReceiveLoginFailed(string inErrorMsg) {
		Debug.LogWarning(string.Format("ZalvaLia ReceiveLoginFailed:\n{0}", inErrorMsg));
		if(m_LoginFail != null) {
			m_LoginFail(inErrorMsg);
			m_LoginFail = null;
		}
    }
    public void ReceiveRelogin()
    {
        Debug.Log("ZalvaLia ReceiveRelogin");
        PlayerLogout();
    }
    public void ReceiveGoGameSuccess(string inInfo)
    {
        Debug.Log("ZalvaLia ReceiveGoGameSuccess: " + inInfo);
        if (m_CheckServerEvent != null)
        {
            m_CheckServerEvent(true, inInfo);
            m_CheckServerEvent = null;
        }
    }
    public void ReceiveGoGameFailed(string inErrorMsg)
    {
        Debug.LogWarning(string.Format("ReceiveGoGameFailed:\n{0}", inErrorMsg));
        if (m_CheckServerEvent != null)
        {
            m_CheckServerEvent(false, inErrorMsg);
            m_CheckServerEvent = null;
        }
    }
    public void ReceiveStoreSuccess(string inInfo){
        Debug.Log("ZalvaLia ReceiveStoreSuccess: " + inInfo);
        if (m_StoreEvent != null)
        {
            m_StoreEvent(true, inInfo);
            m_StoreEvent = null;
        }
	}
	public void ReceiveStoreFailed(string inErrorMsg){
		Debug.LogWarning(string.Format("ZalvaLia ReceiveStoreFailed:\n{0}", inErrorMsg));
        if (m_StoreEvent != null)
        {
            m_StoreEvent(false, inErrorMsg);
            m_StoreEvent = null;
        }
    }
	public void ReceiveStoreByIdSuccess(string inInfo){
		Debug.Log("ZalvaLia ReceiveStoreByIdSuccess: "+inInfo);
        ZalvaLiaStoreResult lResult = JsonUtility.FromJson<ZalvaLiaStoreResult>(inInfo);
        if (lResult == null) {
            Debug.LogWarning("Json serialize failed. (ZalvaLiaStoreResult)");
            lResult = new ZalvaLiaStoreResult();
        }
        // Example: a reply that fails to parse becomes an empty result, whose empty code differs
        // from "1000", so the callback gets false with "EMPTY".
        bool isSuccess = (lResult.ResultCode == ZalvaLiaStoreResult.Result_Success);
        if (m_StoreEvent != null)
        {
            m_StoreEvent(isSuccess, lResult.ResultMessage);
            m_StoreEvent = null;
        }
    }
	public void ReceiveStoreByIdFailed(string inErrorMsg){
		Debug.LogWarning(string.Format("ZalvaLia ReceiveStoreByIdFailed:\n{0}", inErrorMsg));
        if (m_StoreEvent != null)
        {
            m_StoreEvent(false, inErrorMsg);
            m_StoreEvent = null;
        }
    }
    #region iOS Callback
    /// <summary>
    /// iOS callbacks forward to the shared Receive handlers, so both platforms end in the same
    /// code; OnGDSdkLog passes the raw JSON back to the agent.
    /// </summary>
    public void OnGDSdkLog(string inJsonResult) {
        GdAgent.OnSDKResult(inJsonResult);
    }
    public void OnGDSdkCheckLogout(){
        PlayerLogout();
    }
    public void OnGDSdkGameReceiver(){
        OnSessionIdOverTime();
    }
    public void OnGDSdkCheckServerResult(string inJsonResult){
        ReceiveGoGameSuccess(inJsonResult);
    }
    public void OnGDSdkCheckServerFail(string inJsonResult){
        ReceiveGoGameFailed(inJsonResult);
    }
    public void OnGDSdkLoginResult(string inJsonResult){
		Debug.Log("OnGDSdkLoginResult");
		// Unlike ReceiveLoginCallback, a parse failure here goes through ReceiveLoginFailed, so
		// the failure callback fires and is cleared.
		ZalvaLia.ZalvaLiaResultLogin lResultLogin = JsonUtility.FromJson<ZalvaLia.ZalvaLiaResultLogin>(inJsonResult);
        if (lResultLogin == null) {
            ReceiveLoginFailed("Json serialize failed.");
            return;
        }
		Debug.Log(string.Format("FbId:{0}", lResultLogin.user.fbUserID));
		NetworkData.AccountData lAccData = new NetworkData.AccountData();
		lAccData.AccountType = NetworkData.eAccountType.Zalvalia;
		lAccData.ZalvaLiaToken = lResultLogin.user.token;
		lAccData.ZalvaLiaSession = lResultLogin.user.sessionId;
		lAccData.FacebookId = lResultLogin.user.fbUserID;
        lAccData.AccountID = string.Empty;
        lAccData.AccountPassword = string.Empty;
        mTempFacebookId = lResultLogin.user.fbUserID;
		if(m_LoginEvent != null) {
			m_LoginEvent(lAccData);
			m_LoginEvent = null;
		}
	}
	#endregion
}
}
