/*
 * Wraps the friend server calls; most methods build a small JSON body, log the response and pass
 * it straight to the caller, whose callback must not be null. GetFriend and RequestPresentToFriend
 * also write results into ManagerSave.Player before calling back. GetFriend throttles each of its
 * three pages with its own next-allowed time, kept per instance, while the connection is static
 * and is set by Init, which must run before any request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using Util;
using Iap;

public class ConnectFriend : MonoBehaviour
{
    /// <summary>
    /// Seconds between real GetFriend requests for the same page; a call sooner than this returns
    /// without contacting the server.
    /// </summary>
    private const float RefreshRepeatTime = 10f;
    
    static baseConnect serverConnect;
    /// <summary>
    /// new DateTime() equals DateTime.MinValue, so the first GetFriend call for each page is always
    /// sent.
    /// </summary>
    protected DateTime NextFriendRefreshTime = new DateTime();
    protected DateTime NextSearchRefreshTime = new DateTime();
    protected DateTime NextNoticeRefreshTime = new DateTime();

    public void Init()
    {
        serverConnect = this.gameObject.GetComponent<baseConnect>();
    }
	
    /// <summary>
    /// 友達を探す
    /// </summary>
    public void SearchFriendList(Action<JSONObject> _callback)
    {
        // A GET with an empty body; the response is passed on unchecked.
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_SearchList, E_ConnectType.Get, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_SearchList", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンド削除
    /// </summary>
    public void DeleteFriend(string friend_id, Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        // The friend's ID goes under the key id here, while AskFriend sends it as friend_id.
        postData.AddField("id", friend_id);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Del, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_SearchList", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンド申請
    /// </summary>
    public void AskFriend(string friend_id, Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        postData.AddField("friend_id", friend_id);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Ask, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Ask", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンド申請承諾
    /// </summary>
    public void AgreeFriend(List<string> friendList,Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        // Exactly one ID sends action 0 together with that ID; any other count, zero or several,
        // sends action 1 and no ID.
        if (friendList.Count == 1)
        {
            postData.AddField("action", 0);
            postData.AddField("id", friendList[0]);
        }
        else
        {
            postData.AddField("action", 1);
        }
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Agree, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Agree", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンド申請拒否
    /// </summary>
    public void DisagreeFriend(List<string> friendList, Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        // Any non-empty list sends action 0 with only the first ID, and only an empty list sends
        // action 1. Example: two IDs send action 0 and the first ID.
        if (friendList.Count > 0)
        {
            postData.AddField("action", 0);
            postData.AddField("id", friendList[0]);
        }
        else
        {
            postData.AddField("action", 1);
        }
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Disagree, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Disagree", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }
    /// <summary>
    /// フレンド検索
    /// </summary>
    public void FindFriend(string friend_id, Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        postData.AddField("id", friend_id);
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Find, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Find", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンドプレゼント
    /// </summary>
    public void FriendGift(int itemID, List<string> friendList, Action<JSONObject> _callback)
    {
        JSONObject postData = new JSONObject();
        JSONObject list = new JSONObject();
        // Up to three IDs, an empty list included, are sent in list with action 0; more than three
        // send action 1 with an empty list. Example: four IDs give action 1 and an empty list.
        if (friendList.Count <= 3)
        {
            foreach (string id in friendList)
            {
                list.Add(id);
            }
            postData.AddField("action", 0);
        }
        else if (friendList.Count > 1)
        {
            postData.AddField("action", 1);
        }
        else
        {
            return;
        }

        // list and item_id are added in both branches.
        postData.AddField("list", list);
        postData.AddField("item_id", itemID);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Gift, E_ConnectType.Post, postData, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Gift", _value, ManagerInfo.LogType.Normal);
            _callback(_value);
        });
    }

    /// <summary>
    /// フレンドデータ取得
    /// </summary>
    public void GetFriend(FriendInfoPanel.eFriendInfoPage type, Action _callback)
    {

        // The clock is read once, so the throttle check and the new next-allowed time use the same
        // instant.
        DateTime time = Util.DateTimeHelper.DateTimeNow;
        JSONObject postData = new JSONObject();
        // Each page has its own action code (MyFriend 0, NoticeFriend 1, SearchFriend 2) and its
        // own timer; any other value adds no action and skips the throttle.
        switch (type)
        {
            case FriendInfoPanel.eFriendInfoPage.MyFriend:
                postData.AddField("action", 0);
                // Throttled: the callback runs at once with the stored lists unchanged, and no
                // request is made.
                if (time < NextFriendRefreshTime)
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                    return;
                }
                else
                {
                    // The next-allowed time is set before sending, so a failed request still
                    // blocks the page for 10 seconds. Example: a call at t=0 sets t=10; a call at
                    // t=5 returns early, and one at t=10 is sent.
                    NextFriendRefreshTime = time.AddSeconds(RefreshRepeatTime);
                }
                break;
            case FriendInfoPanel.eFriendInfoPage.SearchFriend:
                postData.AddField("action", 2);
                if (time < NextSearchRefreshTime)
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                    return;
                }
                else
                {
                    NextSearchRefreshTime = time.AddSeconds(RefreshRepeatTime);
                }
                break;
            case FriendInfoPanel.eFriendInfoPage.NoticeFriend:
                postData.AddField("action", 1);
                if (time < NextNoticeRefreshTime)
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                    return;
                }
                else
                {
                    NextNoticeRefreshTime = time.AddSeconds(RefreshRepeatTime);
                }
                break;
        }

        serverConnect.JsonConnect(E_ConnectKind.Info, E_ConnectChoose.Info_Friends, E_ConnectType.Post, postData,
            (JSONObject _value) =>
            {
                ManagerInfo.BuhoLog("Info_Friends_" + type, _value, ManagerInfo.LogType.Normal);

                // サーバーエラージャンプハンドリング
                string ServerErrorTitle = LocalizeManager.Instance.GetMessage("EventObj_Error");
                // On a server error nothing is stored, but the callback still runs so the caller's
                // flow continues.
                if (ManagerInfo.ServerCallbackCheck(ServerErrorTitle, _value) == false)
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                    return;
                }
                // フレンドリスト格納
                JSONObject joFriend;
                UGui.FriendInfoData data;
                List<UGui.FriendInfoData> list = new List<UGui.FriendInfoData>();

                // Entries are dropped if the player name is empty, if the ID is the current
                // player's own, or, on the MyFriend page only, if ManagerSave.Player.GetFriend
                // already returns that ID.
                for (int nIdx = 0; nIdx < _value["list"].Count; nIdx++)
                {
                    joFriend = _value["list"][nIdx];
                    if (string.IsNullOrEmpty(joFriend["playerinfo"]["player_name"].str))
                    {
                        continue;
                    }
                    if (joFriend["friend_id"].str.Equals(ManagerMain.GameMain.PlayerID))
                    {
                        continue;
                    }

                    if (ManagerSave.Player.GetFriend(joFriend["friend_id"].str) != null
                        && type == FriendInfoPanel.eFriendInfoPage.MyFriend)
                    {
                        continue;
                    }

                    data = new UGui.FriendInfoData();
                    // AddIndex keeps the position in the server list, so skipped entries leave
                    // gaps. Example: if entry 1 of entries 0 to 3 is skipped, the indices are 0, 2
                    // and 3.
                    data.AddIndex = nIdx;
                    data.SetData(joFriend);

                    list.Add(data);
                }

                // The lists are stored before the callback, so the caller can read them at once:
                // MyFriend results go to SetPlayerFriends and NoticeFriend results to
                // SetInviteFriends.
                switch (type)
                {
                    case FriendInfoPanel.eFriendInfoPage.MyFriend:
                        ManagerSave.Player.SetPlayerFriends(list);
                        break;
                    case FriendInfoPanel.eFriendInfoPage.SearchFriend:
                        break;
                    case FriendInfoPanel.eFriendInfoPage.NoticeFriend:
                        ManagerSave.Player.SetInviteFriends(list);
                        break;
                }

                if (_callback != null)
                {
                    _callback();
                }
            });
    }

    /// <summary>
    /// フレンド訪問
    /// </summary>
    public void FriendVisit(string inFriendID, Action<JSONObject> inCallback)
    {
        JSONObject PostJson = new JSONObject();
        PostJson.AddField("id", inFriendID);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Visit, E_ConnectType.Post, PostJson, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Visit", _value, ManagerInfo.LogType.Normal);

            inCallback(_value);
        });
    }

    /// <summary>
    /// フレンドマスコット操作
    /// </summary>
    public void FriendOmiyage(string inFriendID, EInteractiveAction inType, Action<JSONObject> inCallback)
    {
        JSONObject PostJson = new JSONObject();

        PostJson.AddField("id", inFriendID);
        // The enum is sent as its integer value, so reordering EInteractiveAction changes the code
        // the server receives.
        PostJson.AddField("type", (int)inType);

        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Omiyage, E_ConnectType.Post, PostJson, (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_Omiyage", _value, ManagerInfo.LogType.Normal);

            inCallback(_value);
        });
    }

    /// <summary>
    /// フレンドマスコット操作 WhoComing API
    /// </summary>
    public void WhoComing(Action<JSONObject> inCallback)
    {
        // A GET with an empty body; the raw response goes to inCallback.
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_WhoComing, E_ConnectType.Get, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_WhoComing", _value, ManagerInfo.LogType.Normal);

            inCallback(_value);
        });
    }

    /// <summary>
    /// 報酬使用
    /// </summary>
    public void WhoComingRward(Action<JSONObject> inCallback)
    {
        // A POST with an empty body; any reward in the response is left for inCallback to apply.
        serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_WhoComingReward, E_ConnectType.Post, new JSONObject(), (JSONObject _value) =>
        {
            ManagerInfo.BuhoLog("Friend_WhoComingReward", _value, ManagerInfo.LogType.Normal);

            inCallback(_value);
        });
    }

	/// <summary>
	/// フレンド個体値再抽選
	/// モンスターのフレンド一覧から実行
	/// </summary>
	public void FriendShiny(string inId, Action<JSONObject> inCallback)
	{
		JSONObject PostJson = new JSONObject();

		PostJson.AddField("id", inId);
		
		// Sends only the ID, and the raw response goes to inCallback.
		serverConnect.JsonConnect(E_ConnectKind.Friend, E_ConnectChoose.Friend_Shiny, E_ConnectType.Post, PostJson, (JSONObject _value) =>
		                          {
			ManagerInfo.BuhoLog("Friend_Shiny", _value, ManagerInfo.LogType.Normal);
			
			inCallback(_value);
		});
	}

    /// <summary>
    /// マーケット外　フレンドへのプレゼント
    /// 友達に宝石をあげる
    /// </summary>
    public void RequestPresentToFriend(string friendId, int shopId, EIapPlatform inPlatform, Action<bool, Iap.ResponsePresentToFriend> inCallback)
    {
        // The braces that follow only group the field assignments and have no effect at run time.
        Iap.RequestPresentToFriend requestPresentToFriend = new Iap.RequestPresentToFriend();
        {
            requestPresentToFriend.friend_id = friendId;
            requestPresentToFriend.id = shopId;
            // The platform enum is sent as its integer value.
            requestPresentToFriend.platform = (int)inPlatform;
        }
        
        // RequestをJSON化
        SimpleJson.JsonObject jsonRequestPresentToFriend = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestPresentToFriend);

        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> actionCallback = (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // Deserialize can yield null; Error is attached only to a non-null response, so a
            // caller told false still gets the NetworkError when parsing succeeded.
            Iap.ResponsePresentToFriend responsePresentToFriend = Util.JsonSerializer.s_JsonSerializer.Deserialize<Iap.ResponsePresentToFriend>(inResultJson);

            if (responsePresentToFriend != null)
            {
                // エラー情報をセット
                responsePresentToFriend.Error = inError;
            }
       
            // On failure the caller gets false and a response that may be null; the balances are
            // left unchanged.
            if (responsePresentToFriend == null || inError.IsError)
            {
                // なんらかのエラー発生。
                if (inCallback != null)
                {
                    inCallback(false, responsePresentToFriend);
                }
            }
            else
            {
                // 情報を更新
                ManagerSave.Player.PlayerCrystal = responsePresentToFriend.crystal;
                // Both balances take server totals rather than local deltas: PlayerCrystal takes
                // crystal and RealCrystal takes buy_crystal.
                ManagerSave.Player.RealCrystal = responsePresentToFriend.buy_crystal;
                if (inCallback != null)
                {
                    inCallback(true, responsePresentToFriend);
                }
            }
        };
        
        // 接続
        serverConnect.JsonConnectNew("/friend/rich", E_ConnectType.Post, jsonRequestPresentToFriend, actionCallback);
    }
}
