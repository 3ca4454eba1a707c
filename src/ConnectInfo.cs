/*
 * Sends player-info, flag, buff, toy, reward and profile requests to the server through a shared
 * baseConnect component, and applies the replies to ManagerSave state. There are two request
 * styles. Older methods pass an E_ConnectKind/E_ConnectChoose pair and a JSONObject to
 * JsonConnect, log the reply with ManagerInfo.ValvatecLog and hand it on unchanged. Newer methods
 * serialize a Request* object, or build a SimpleJson object, and send it to JsonConnectNew with a
 * path string; they then deserialize the Response* type, write the results into
 * ManagerSave.Player, refresh any open UI panel and call back with a success flag. Init must run
 * before any request, since every method reads the static serverConnect.
 */
using UnityEngine;
using System;
using ZalviMex.NetworkData;
using Util;

public class ConnectInfo : MonoBehaviour {
	/// <summary>
	/// Static, so one baseConnect is shared by every ConnectInfo instance; the last Init call on
	/// any instance decides which component all of them use, and the field stays null until Init
	/// runs.
	/// </summary>
	private static baseConnect serverConnect;

	public ConnectInfo () {

	}

	public void Init() {
		// GetComponent looks only on this same GameObject, so a baseConnect must be attached there
		// before any request is made.
		serverConnect = gameObject.GetComponent<baseConnect> ();
	}

	/// <summary>
	/// Posts the player's tutorial flags under the key main and reports only success or failure;
	/// the reply body is ignored and nothing local changes, and the flags are read from ManagerSave
	/// at call time, so they must already be set.
	/// </summary>
	public void RequestSaveTutorial(Action<bool> inCallback) {
		RequestSaveTutorial lData = new RequestSaveTutorial() {
			main = ManagerSave.Player.TutorialData.TutorialFlags
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("revision/teaching", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			// A null inError counts as success here, so false is reported only for an error object
			// whose IsError is set.
			if(inError != null && inError.IsError) {
				if(inCallback != null) {
					inCallback(false);
				}
				return;
			}

			if(inCallback != null) {
				inCallback(true);
			}

		},true);
	}

	/// <summary>
	/// Older-style request: the reply is logged and forwarded as is, and _callback is invoked
	/// without a null check, so it must be supplied; the other JsonConnect wrappers in this class
	/// follow the same shape.
	/// </summary>
	public void DoGetPlayerInfo(JSONObject _json, Action<JSONObject> _callback)//玩家信息
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_PlayierInfo, E_ConnectType.Get, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_PlayierInfo.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value);},true);
	}

	public void DoGetMails(JSONObject _json, Action<JSONObject> _callback)//玩家信箱
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Mails, E_ConnectType.Post, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_Mails.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	/// <summary>
	/// This wrapper and DoCheckNotifyTips pass false as the final JsonConnect argument, where the
	/// other wrappers here pass true.
	/// </summary>
	public void DoCheckBiscuit(JSONObject _json, Action<JSONObject> _callback)//登入時領取餅乾
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_CheckBiscuit, E_ConnectType.Get, _json, (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_CheckBiscuit.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },false);
	}

	/// <summary>
	/// Takes no request data; an empty JSONObject is sent as the body, as in each flag getter
	/// below.
	/// </summary>
	public void GetEventLotteryAmount( Action<JSONObject> _callback ) {
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_CheckLotteryAmount, E_ConnectType.Get, 
			new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_CheckLotteryAmount.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}
		

	public void GetAllFlags(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_AllFlags, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_AllFlags.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}
		
	public void GetFlagsEvent(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_FlagEvent, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_FlagEvent.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}
		
	public void GetFlagsBattle(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_FlagBattle, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_FlagBattle.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void GetFlagsAchievement(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Achievement, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_Flags_Achievement.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void GetFlagsMission(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Mission, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_Flags_Mission.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void GetFlagsAlbum(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_Album, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_Flags_Album.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void GetFlagsMixTable(Action<JSONObject> _callback)
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Flags_MixTable, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_Flags_MixTable.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },true);
	}

	public void DoCheckNotifyTips(Action<JSONObject> _callback)//登入時標記對話
	{
		serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_NotifyTips, E_ConnectType.Get, new JSONObject(), (JSONObject _value) => {

			ManagerInfo.ValvatecLog(E_ConnectChoose.Info_NotifyTips.ToString(), _value, ManagerInfo.LogType.Normal);

			_callback(_value); },false);
	}

	/// <summary>
	/// Claims a buff's reward: flag is 1 when inFinishNow is set, action carries the E_BuffReceive
	/// value as an int, and a null inCharacter sends character_id 0; inBuff must not be null
	/// because its EffectKind is read.
	/// </summary>
	public void ReqeustBuffReward(E_BuffReceive inReceive, BuffData inBuff, unitCharacter inCharacter, bool inFinishNow, Action<bool, ResponseBuffReward> inCallback) {
		RequestBuffReward lData = new RequestBuffReward() {
			flag = inFinishNow ? 1 : 0,
			action = (int)inReceive,
			character_id = (inCharacter != null) ? inCharacter.DataID : 0,
			buff_type = (int)inBuff.Info.EffectKind
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("buff/receiveBuffReward", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			// The reply is deserialized before the error check, so a failed call can still hand a
			// parsed response, or null, to inCallback along with false.
			ResponseBuffReward lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseBuffReward>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			// The buff to remove is chosen by the kind and type the server returns, not by inBuff.
			ManagerSave.Player.Buffs.Remove(lResponseData.buff_kind, lResponseData.buff_type);

			if(lResponseData.reward != null) {
				// Rewards are merged into the save with a LogParam whose Action is Buff; a null
				// reward skips this step.
				ManagerSave.Player.UpdateReward(lResponseData.reward, new LogParam() {
					Event = string.Empty,
					Action = "Buff",
					Label = string.Empty,
					Value = 0
				});
			}

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// Places a shop toy in slot inPlaceId; a null inShopItem sends an empty id, and after success
	/// that empty string is stored as the slot's toy.
	/// </summary>
	public void RequestToyPlace(int inPlaceId, unitShopItem inShopItem, Action<bool, ResponseToyPlace> inCallback) {
		string lUuid = (inShopItem == null) ? string.Empty : inShopItem.UUID;
		RequestToyPlace lData = new RequestToyPlace() {
			id = lUuid,
			index = inPlaceId
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("toy/setting", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseToyPlace lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyPlace>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			// The buff is keyed by the index the server echoes, while the slot's toy id comes from
			// the captured lUuid rather than from the reply.
			ManagerSave.Player.Buffs.SetToyBuff(lResponseData.index, lResponseData.buff);
			ManagerSave.Player.InteractiveData.SetToySlot(lResponseData.index, lUuid);

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	public void RequestToyActive(ToyPlaceHolder inPlaceHolder, Action<bool, ResponseToyActive> inCallback) {
		// A null placeholder returns at once: nothing is sent and inCallback is never called, so a
		// caller waiting on it gets no answer.
		if(inPlaceHolder == null) {
			return;
		}

		RequestToyActive lData = new RequestToyActive() {
			index = inPlaceHolder.Index
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("toy/wake", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseToyActive lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyActive>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			ManagerSave.Player.Buffs.SetToyBuff(lResponseData.index, lResponseData.buff);
			// The server's coin total replaces the local value outright rather than being
			// adjusted, and the inspect panel's count is refreshed to show it.
			ManagerSave.Player.PlayerCoin = lResponseData.coin;

			UGui.InspectPanel lInspectPanel = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
			if(lInspectPanel != null) {
				lInspectPanel.UpdateCount();
			}

			// inPlaceHolder.ShopItem is read here, so the placeholder must still hold a shop item
			// when the reply arrives.
			Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyRecharge.ToString(), inPlaceHolder.ShopItem.Name, lResponseData.index);

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// Collects a toy's yield; flag is 1 for a paid collection. inPlaceHolder must not be null,
	/// since its Index is read before sending.
	/// </summary>
	public void RequestToyCollect(ToyPlaceHolder inPlaceHolder, bool inPayCollect, Action<bool, ResponseToyCollect> inCallback) {
		RequestToyCollect lData = new RequestToyCollect() {
			index = inPlaceHolder.Index,
			flag = inPayCollect ? 1 : 0
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("toy/receive", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseToyCollect lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseToyCollect>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyCollect.ToString(), inPlaceHolder.ShopItem.Name, lResponseData.index);

			// Clears the slot's buff, then computes CrystalDiff before overwriting the local
			// crystal count; for example, a reply crystal of 120 against a stored 100 gives 20,
			// and swapping the two lines would always yield 0.
			ManagerSave.Player.Buffs.SetToyBuff(lResponseData.index, null);
			lResponseData.CrystalDiff = lResponseData.crystal - ManagerSave.Player.PlayerCrystal;
			ManagerSave.Player.PlayerCrystal = lResponseData.crystal;

			UGui.InspectPanel lInspectPanel = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
			UGui.DockPanel lDockPanel = UGui.CanvasControl.Instance.FindPanel<UGui.DockPanel>();

			// The icon position is the start point for the fly-to-counter effects below.
			Vector3 lSrc = inPlaceHolder.ToyStatus.ImageIcon.transform.position;
			// type chooses which counter the collected amount goes to: 1 coins, 2 feed count, 3
			// award count. Each case computes AmountDiff from the old value first and then stores
			// amount as the new total; for example, amount 350 over 300 coins gives 50.
			switch(lResponseData.type) {
			case 1:
				lResponseData.AmountDiff = lResponseData.amount - ManagerSave.Player.PlayerCoin;
				ManagerSave.Player.PlayerCoin = lResponseData.amount;
				// The panels are checked for null as in RequestToyActive.
				if(lInspectPanel != null) {
					// UpdateCount is handed to the effect as its callback rather than being called
					// here.
					lInspectPanel.FocusEffectCoin.Play(lSrc, lInspectPanel.UpdateCount);
				}

				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyCoin.ToString(), inPlaceHolder.ShopItem.Name, lResponseData.AmountDiff);
				break;

			case 2:
				lResponseData.AmountDiff = lResponseData.amount - ManagerSave.Player.InteractiveData.FeedCount;
				ManagerSave.Player.InteractiveData.FeedCount = lResponseData.amount;
				if(lDockPanel != null) {
					// RefreshInteractive is likewise passed as the effect's callback instead of
					// running at once.
					lDockPanel.FocusEffectFeed.Play(lSrc, () => {
						lDockPanel.RefreshInteractive(true);
					});
				}

				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyFeed.ToString(), inPlaceHolder.ShopItem.Name, lResponseData.AmountDiff);
				break;

			case 3:
				lResponseData.AmountDiff = lResponseData.amount - ManagerSave.Player.InteractiveData.AwardCount;
				ManagerSave.Player.InteractiveData.AwardCount = lResponseData.amount;
				if(lDockPanel != null) {
					lDockPanel.FocusEffectAward.Play(lSrc, () => {
						lDockPanel.RefreshInteractive(true);
					});
				}

				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.GetToyAward.ToString(), inPlaceHolder.ShopItem.Name, lResponseData.AmountDiff);
				break;

			// Any other type changes no counter and leaves AmountDiff unassigned in this method.
			default:
				break;
			}

			// The floating number is shown for every type except 4, including types that fall to
			// the default case.
			if(lResponseData.type != 4) {
				inPlaceHolder.FloatText.ShowNumber(lResponseData.AmountDiff, lResponseData.type);
			}

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// inActivity is used only for its Name in the analytics event, and the request body is an
	/// empty RequestTimerReward.
	/// </summary>
	public void RequestTimerReward(unitActivity inActivity, Action<bool, ResponseTimerReward> inCallback) {
		RequestTimerReward lData = new RequestTimerReward() {
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("activity/timereward", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseTimerReward lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTimerReward>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				// On error code 2025 with a parsed reply, the server's last_time_reward is still
				// stored before false is reported, so the local timer stays in step with the
				// server.
				if(lResponseData != null && inError.Code == 2025) {
					ManagerSave.Player.LastTimerReward = DateTimeHelper.GetDateTime(lResponseData.last_time_reward);
				}

				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.TimerReward.ToString(), inActivity.Name, string.Empty, 0);

			// On success the last reward time is stored and the reward is merged with no LogParam.
			ManagerSave.Player.LastTimerReward = DateTimeHelper.GetDateTime(lResponseData.last_time_reward);
			ManagerSave.Player.UpdateReward(lResponseData.reward, null);

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// Sends an empty RequestPraise; the reply's pipigood.Allow decides only whether an analytics
	/// event with a fixed label is logged.
	/// </summary>
	public void RequestPraise(Action<bool, ResponsePraise> inCallback) {
		RequestPraise lData = new RequestPraise() {
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("register/pipigood", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponsePraise lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponsePraise>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			if(lResponseData.pipigood.Allow) {
				Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.CBSpecial.ToString(), "木桶集氣讚", string.Empty, 0);
			}

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// SupportId is set from the character_id in the reply, not from inCharacterId.
	/// </summary>
	public void RequestChangeLeader(int inCharacterId, Action<bool, ResponseChangeLeader> inCallback) {
		RequestChangeLeader lData = new RequestChangeLeader() {
			character_id = inCharacterId
		};

		var iJsonSrc = JsonSerializer.s_JsonSerializer.SerializeToJson(lData);

		serverConnect.JsonConnectNew("character/changeLeader", E_ConnectType.Post, iJsonSrc, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseChangeLeader lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseChangeLeader>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			ManagerSave.Player.SupportId = lResponseData.character_id;

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// Posts an empty SimpleJson object directly, bypassing the serializer, and stores the reply's
	/// buy value as RealCrystal.
	/// </summary>
	public void RequestCrystalInfo(Action<bool, ResponseCrystalInfo> inCallback) {
		SimpleJson.JsonObject lData = new SimpleJson.JsonObject() {
		};

		serverConnect.JsonConnectNew("info/crystalInfo", E_ConnectType.Post, lData, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseCrystalInfo lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseCrystalInfo>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			ManagerSave.Player.RealCrystal = lResponseData.buy;

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// The body is built by hand with the single key avatar; on success the avatar echoed by the
	/// server becomes PictureCode, and the player icon in any open inspect panel is redrawn.
	/// </summary>
	public void RequestSetPictureCode(int inCode, Action<bool, ResponsePictureCode> inCallback) {
		SimpleJson.JsonObject lData = new SimpleJson.JsonObject() {
			{ "avatar", inCode }
		};

		serverConnect.JsonConnectNew("info/changeAvatar", E_ConnectType.Post, lData, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponsePictureCode lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponsePictureCode>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			ManagerSave.Player.PictureCode = lResponseData.avatar;

			UGui.InspectPanel lInspectPanel = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
			if(lInspectPanel != null) {
				lInspectPanel.RefreshPlayerIcon();
			}

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}

	/// <summary>
	/// Sends the code under the key code and changes no local state; the caller gets the parsed
	/// ResponseExchange to act on.
	/// </summary>
	public void RequestFriendCode(string inCode, Action<bool, ResponseExchange> inCallback) {
		SimpleJson.JsonObject lData = new SimpleJson.JsonObject() {
			{ "code", inCode }
		};

		serverConnect.JsonConnectNew("info/useInvitation", E_ConnectType.Post, lData, (NetworkError inError, SimpleJson.JsonObject inResultJson) => {
			ResponseExchange lResponseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseExchange>(inResultJson);
			if(lResponseData == null || inError.IsError) {
				if(inCallback != null) {
					inCallback(false, lResponseData);
				}
				return;
			}

			if(inCallback != null) {
				inCallback(true, lResponseData);
			}
		});
	}
}
