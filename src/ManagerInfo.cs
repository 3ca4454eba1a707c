/*
 * Static hub of resource path prefixes, language settings, an animation name table, currency kind
 * conversions and server-response checking that the rest of the game calls directly. CallbackCheck
 * reads the "error"/"code" field of a server reply, builds a small JSON with a "hasError" flag,
 * resolves a localized message and shows a message box, either with the caller's callback or by
 * reloading the game through ManagerMain. ServerCallbackCheck and ShowServerErrorMessage are
 * thinner wrappers over the same "Server_" message keys. The last two methods decide, from
 * tutorial progress, system switches and PlayerPrefs, whether the daily reward and announcement
 * panels should open.
 */
using System;
using System.Text;
using UnityEngine;

using ZalviMex;
using ZalviMex.NetworkData;
using Util;

public class ManagerInfo
{
	//-------------------------------------------------------------------------------
	static public ManagerInfo GameInfo = new ManagerInfo();

	// Info Path
	static public string DataPath = "data/";
	static public string SkillPrefabPath = "skill/";
	static public string LanguagePath = "lang/";
	static public string ConfigPath = "config/";
	static public string SDataPath = "character/";
	static public string SceneryPath = "scenery/";
	static public string EventUnitPath = "EventUnit/";
	static public string LoopBgPath = "UI/BG/";
	static public string CharacterIcon = "icons/characters/";
	static public string EquipIcon = "icons/equips/";
	static public string ItemIcon = "icons/items/";
	static public string MaterialIcon = "icons/materials";
	public const string CosplayIconPath = "icons/cosplay/";
	static public string CharacterPicture = "pictures/characters/";
	static public string EquipPicture = "pictures/equips/";
	static public string ItemPicture = "pictures/items/";
	static public string MaterialPicture = "pictures/materials/";
	public const string CosplayPicturePath = "pictures/cosplay/";
	static public string BannerPicture = "pictures/banner/";
	static public string NickNamePicture = "pictures/ArtNickName/";
	static public string NewEffectPath = "EffectPrefab/";
	static public string NewUiFxPath = "EffectPrefab/UI/";
	static public string LeaderIconPath = "UI/Buff/";
	public const string VoiceSharePath = "voice_share/";

	/// <summary>
	/// Language folder names; NowLanguage starts as the Zhtw value of ELanguage.
	/// </summary>
	static public string[] _dataLang = {"Zhtw", "Ja"};
	static public ELanguage NowLanguage = ELanguage.Zhtw;
	/// <summary>
	/// Chinese numerals for one to ten, so index 0 is one and index 9 is ten.
	/// </summary>
	static public string[] _tempZhNum = { "一", "二", "三", "四", "五", "六", "七", "八", "九", "十"};

	public enum LogType
	{
		Normal = 0,
		Warning = 1,
		Error = 2
	}

//****************** Parameter NAME

	static public string[] _battleEndCondition = {
		string.Empty,											//E_BattleEndConditionKind.None
		"全員生存",												//E_BattleEndConditionKind.EveryoneSurvive
		"不使用道具過關",										//E_BattleEndConditionKind.NoItemPass
		"戰役勝利",												//E_BattleEndConditionKind.Victory
		"使用技能達成最後一擊",									//E_BattleEndConditionKind.SkillLastAttack
		"「{0}」上場",											//E_BattleEndConditionKind.UnitBattlePut
		"「{0}」上場並生存取得勝利",							//E_BattleEndConditionKind.UnitBattlePass
		"使用技能「{0}」攻擊",									//E_BattleEndConditionKind.SkillAttack
		"使用技能「{0}」攻擊Boss",								//E_BattleEndConditionKind.SkillAttackBoss
		"使用道具「{0}」攻擊",									//E_BattleEndConditionKind.ItemAttack
		"使用道具「{0}」攻擊Boss",								//E_BattleEndConditionKind.ItemAttackBoss
		"隊伍人數大於[b]{0}[/b]隻",								//E_BattleEndConditionKind.TeamNumberGr
		"隊伍人數小於[b]{0}[/b]隻",								//E_BattleEndConditionKind.TeamNumberLw
	};
	
	static public string BColor_CharacterInfo_EquipBonus = string.Empty;
	static public string BColor_Done = string.Empty;

	/// <summary>
	/// Indexed by the int value of E_Anim in Animation, so entries must stay in the same order as
	/// that enum; inserting a name shifts every later animation.
	/// </summary>
	static public string[] AnimName = {
		"Atk",
		"Atk2",
		"Buff",
		"Charge",
		"Daze1",
		"Daze2",
		"Debuff",
		"Die",
		"Dig",
		"Hit",
		"Hit2",
		"Idle",
		"Jump",
		"Raise",
		"Run",
		"Sit",
		"Sitting",
		"Skill_01",
		"Skill_02",
		"Skill_03",
		"Skill_04",
		"Skill_05",
		"Walk",
		"Weak",
		"Win",
		"Catch",
		"Skill_06",
		"Situp",
		"Fear",
		"Happy",
		"Sad"
	};

	/// <summary>
	/// Only the three currency kinds have an owner kind; any other cost kind maps to
	/// E_OwnerKind.None.
	/// </summary>
	static public E_OwnerKind CostKindToOwnerKind(E_CostKind inCost)
	{
		switch(inCost)
		{
		case E_CostKind.Coin:
			return E_OwnerKind.Coin;
			
		case E_CostKind.Crystal:
			return E_OwnerKind.Crystal;

		case E_CostKind.FriendCoin:
			return E_OwnerKind.FriendCoin;

		default:
			return E_OwnerKind.None;
		}
	}

	/// <summary>
	/// Unlike the reverse mapping, an unknown owner kind falls back to Coin, so converting None to
	/// a cost kind and back gives Coin, not None.
	/// </summary>
	static public E_CostKind OwnerKindToCostKind(E_OwnerKind inOwner)
	{
		switch(inOwner)
		{
		case E_OwnerKind.Coin:
			return E_CostKind.Coin;
			
		case E_OwnerKind.Crystal:
			return E_CostKind.Crystal;

		case E_OwnerKind.FriendCoin:
			return E_CostKind.FriendCoin;

		default:
			return E_CostKind.Coin;
		}
	}

	static public string VoicePath(E_BundleKind inKind, eVoiceKind inType)
	{
		// Both enum names are lowercased and joined with an underscore plus a trailing slash, so a
		// kind named Abc with a type named Def gives "abc_def/".
		return string.Format("{0}_{1}/", inKind.ToString().ToLower(), inType.ToString().ToLower());
	}

	static public string Animation( E_Anim _anim )
	{
		// An E_Anim value outside the table's 31 entries throws IndexOutOfRangeException here.
		string sReturn = AnimName[(int)_anim];

		return sReturn;
	}

	public static int Achi_Battle_Event101015{ get { return 90001;} }
	public static int Achi_Mix_Times{ get { return 90002;} }
	public static int Achi_Battle_Win{ get { return 90003;} }

	//****************** Debug Log
	static public void BuhoLog(object _title, object _msg, LogType _type = 0)
	{
	}
	/// <summary>
	/// Forwards every argument unchanged to BuhoLog.
	/// </summary>
	static public void ValvatecLog(object _title, object _msg, LogType _type = 0) { BuhoLog(_title, _msg, _type); } // the other name of BuhoLog, used by some callers

	/// <summary>
	/// A reply whose error code is the string "0" counts as success; anything else, or a null
	/// reply, sets hasError to true, logs, and shows a message box before returning.
	/// </summary>
	static public JSONObject CallbackCheck(string _title, JSONObject _callback, System.Action errorCallback = null)
	{

		JSONObject reJSON = new JSONObject();
		string _msg = string.Empty;

		bool errorGoToMainMenu = false;
		// A null reply is treated as a 404 and always routes the dialog to the reload path.
		if(_callback.IsNull == true)
		{
			JSONObject errorJSON = new JSONObject();
			errorJSON.AddField("code", "404");
			reJSON.AddField("hasError", true);
			reJSON["hasError"].AddField( "error",errorJSON);
			errorGoToMainMenu = true;
		}
		else if(_callback.GetStrValue("error", "code").Equals("0") == false)
		{
			reJSON.AddField("hasError", true);

			// A 404 outside the sign-in scene forces a reload; on the sign-in scene it takes the
			// generic path below and only reloads if 404 is in ReloadCodeList.
			if(_callback.GetStrValue("error", "code").Equals("404") && Util.SceneHelper.CheckScene(E_Scene.SignIn) == false){
				_msg = LocalizeManager.Instance.GetMessage("Server_404");
				errorGoToMainMenu = true;
			}else{
				_msg = _callback.GetStrValue("error", "code");

				int code = 0;
				// A non-numeric code leaves code at 0, which is what the ReloadCodeList check then
				// uses.
				int.TryParse(_msg, out code);

				// For code "1001" the key is "Server_1001"; when the lookup returns something
				// other than the key itself, that text replaces the raw code as the message.
				string key = "Server_" + _msg;
				string result = LocalizeManager.Instance.GetMessage(key);

				if (result != key) 
				{
					_msg = result;
				}

				if (baseConnect.ReloadCodeList.Contains(code))
				{
					errorGoToMainMenu = true;
				}
			}
		}
		else
		{
			reJSON.AddField("hasError", false);
		}

		if(reJSON["hasError"].b == true)
		{
			// An error with no message yet falls back to the Server_404 text so the dialog is
			// never blank.
			if(string.IsNullOrEmpty(_msg))
				_msg = LocalizeManager.Instance.GetMessage("Server_404");
			BuhoLog (_title, _msg, ManagerInfo.LogType.Error);

			// On the reload path the caller's callback, if given, replaces ReloadGame, so callers
			// that pass one take over recovery.
			if (errorGoToMainMenu)
				UGui.MessageBox.ShowMessage (_title, _msg, errorCallback != null ? errorCallback : ManagerMain.GameMain.ReloadGame);
			else
				UGui.MessageBox.ShowMessage(_title, _msg, errorCallback);
		}


		return reJSON;
	}

	public static NetworkError CheckNetworkError(JSONObject inJson)
	{
		// A null reply yields a NetworkError whose code was never set.
		NetworkError re = new NetworkError();
		if (inJson != null)
		{
			re.code = inJson.GetStrValue ("error", "code");
		}
		return re;
	}

	static public bool CheckBackpackFull
	{
		get
		{
			// Full once the equipment count reaches the slot limit, e.g. 50 items in 50 slots.
			bool eCheck = ManagerSave.Player.Equips.Count >= ManagerSave.Player.EquipSlot;
			bool uCheck = false;
			bool cCheck = false;
			return eCheck || uCheck || cCheck;
		}
	}

	static public bool ServerCallbackCheck(string _title, JSONObject _callback, System.Action inCallback = null)
	{
		// The message box and log from CallbackCheck still happen; this only reduces the result to
		// a bool.
		JSONObject _check = CallbackCheck(_title, _callback, inCallback);
		if(_check["hasError"].b == true){
			return false;
		}

		return true;
	}

	static public void ShowServerErrorMessage(NetworkError inError)
	{
		// Nothing is shown for a null or non-error value, nor when the "Server_" key resolves to
		// an empty string.
		if (inError == null || !inError.IsError)
		{
			return;
		}
		string key = "Server_" + inError.Code;

		string result = LocalizeManager.Instance.GetMessage(key);
		if (string.IsNullOrEmpty(result))
		{
			return;
		}

		UGui.MessageBox.ShowMessage (UGui.MessageBox.E_MessageBoxTitle.Warning, result, null);
	}

	static public void CheckOpenDailyRewardPanel()
	{
		if( FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished( E_TutorialFlag.EditTeam2 ) == false ) return;
        if( SystemSwitchHelper.IsLock(eSystemSwitchType.DailyBonus)) return;

		// The stored value is DailyDate written with DateTime.ToString and read back through
		// TimeStringToDate, so the two formats must agree or the comparison below misfires.
		if (PlayerPrefs.HasKey ("DailyRewardDisplayTime")) {
			DateTime time = DateTimeHelper.TimeStringToDate (PlayerPrefs.GetString ("DailyRewardDisplayTime"));

			// The panel opens only when the player's daily date is later than the one last shown;
			// equal or earlier dates keep it closed.
			if (DateTime.Compare (ManagerSave.Player.DailyDate, time) > 0) 
			{
				PlayerPrefs.SetString ("DailyRewardDisplayTime", ManagerSave.Player.DailyDate.ToString());
				PlayerPrefs.Save ();

				UGui.DailyLoginRewardPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.DailyLoginRewardPanel> ("UGuiPrefabs/DailyLoginRewardPanel");
				panel.Refresh ();
			}
		}
		else
		{
			// First run with no stored key: record today's date and show the panel straight away.
			PlayerPrefs.SetString ("DailyRewardDisplayTime", ManagerSave.Player.DailyDate.ToString());
			PlayerPrefs.Save ();

			UGui.DailyLoginRewardPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.DailyLoginRewardPanel> ("UGuiPrefabs/DailyLoginRewardPanel");
			panel.Refresh ();
		}
	}

	static public void CheckAnnouncePanel()
	{
		// Once the static flag is set, later calls return at once, so the panel opens at most once
		// while it stays true.
		if( UGui.AnnouncePanel.IsShowAnnouncePanel == true ) return;
        if(FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam2) == false) return;
        if(SystemSwitchHelper.IsLock(eSystemSwitchType.Announce) == true ) return;

        UGui.AnnouncePanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.AnnouncePanel> ("UGuiPrefabs/AnnouncePanel");
		panel.Refresh (null);
		UGui.AnnouncePanel.IsShowAnnouncePanel = true;
	}

}
