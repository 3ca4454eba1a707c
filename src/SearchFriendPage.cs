/*
 * Runs the friend-search page: it requests a list of suggested players, filters and orders it,
 * stores it in ManagerSave.Player and draws one row per entry, each with delete and invite
 * actions. A search by ID shows a single player, taken from the stored results or fetched from the
 * server. Invited player IDs are cached under strFriendSearchPref through MainGameBasePanel, so
 * later lists flag those players and sort them last. A countdown to a server-given time keeps the
 * refresh button disabled until it expires.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class SearchFriendPage : MonoBehaviour
{
    /// <summary>
    /// Cache key for IDs of players already invited from this page; read by both search callbacks
    /// and written by InviteFriend.
    /// </summary>
    public static string strFriendSearchPref = "FriendSearch";

    #region public variables

    public GridLayoutGroup FriendInfoContainer;
    public global::UGui.GeneralFriendInfo GeneralFriendPrefab;
    private List<global::UGui.GeneralFriendInfo> GeneralFriendInfos = new List<global::UGui.GeneralFriendInfo>();
    public Image ImageButtonRefresh;
    public Image ImageButtonInvite;
    public Image ImageButtonDelete;
    public Image ImageButtonSearch;

    public Button ButtonRefresh;
    public Text TextPlayerID;
    public Text TextSearchID;
    public Text TextRefresh;
    public global::UGui.TimerUI TimerUI;
    public Vector2[] RefreshTextPos;

    #endregion

    private Color color;

    /// <summary>
    /// Shows the player's own ID and loads the first suggestion list.
    /// </summary>
    void Start()
    {
        UIHelper.SetText(TextPlayerID, ManagerMain.GameMain.PlayerID);
        SendSearchFriendRequestToServer();
    }

    /// <summary>
    /// Redraws from the stored list on each enable, without a new request.
    /// </summary>
    void OnEnable()
    {
        RefreshFriendList();
    }

    public void SetPageColor(Color inColor)
    {
        UIHelper.SetColor(ImageButtonRefresh, inColor);
        UIHelper.SetColor(ImageButtonSearch, inColor);
        UIHelper.SetColor(ImageButtonInvite, inColor);
        UIHelper.SetColor(ImageButtonDelete, inColor);
        var slotUis = FriendInfoContainer.GetComponentsInChildren<global::UGui.FriendSearchUI>();
        foreach (var t in slotUis)
        {
            t.SetColor(inColor);
        }
    }

    #region PageFind

    private void SendSearchFriendRequestToServer()
    {
        ManagerConnect.Friend.SearchFriendList(_value =>
        {
            string _describe = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (!ManagerInfo.ServerCallbackCheck(_describe, _value))
            {
                return;
            }

            JSONObject friend;
            global::UGui.FriendInfoData info;
            List<global::UGui.FriendInfoData> normalList = new List<global::UGui.FriendInfoData>();
            List<global::UGui.FriendInfoData> inviteList = new List<global::UGui.FriendInfoData>();

            // Collects previously invited IDs from the cache; a missing "list" field leaves the
            // set empty.
            JSONObject invite = global::UGui.MainGameBasePanel.Instance.GetPlayerIdCahceList(strFriendSearchPref);
            List<string> playerIdStrList = new List<string>();
            if (invite.HasField("list"))
            {
                JSONObject playerIdList = invite["list"];
                for (int i = 0; i < playerIdList.Count; i++)
                {
                    playerIdStrList.Add(playerIdList[i].str);
                }
            }

            // Skips entries with no playerinfo or an empty name, the player's own ID, and anyone
            // who is already a friend.
            for (int i = 0; i < _value["search"]["list"].Count; i++)
            {
                friend = _value["search"]["list"][i];
                if (!friend.HasField("playerinfo") || string.IsNullOrEmpty(friend["playerinfo"]["player_name"].str))
                    continue;

                if (friend["friend_id"].str.Equals(ManagerMain.GameMain.PlayerID))
                    continue;

                if(ManagerSave.Player.GetFriend(friend["friend_id"].str) != null)
                    continue;


                info = new global::UGui.FriendInfoData();
                info.SetData(friend);

                //have invited this player
                if (playerIdStrList.Contains(info.PlayerID))
                {
                    info.IsInvite = 1;
                    inviteList.Add(info);
                }
                else
                {
                    normalList.Add(info);
                }
            }
            // Invited players are appended after the others: results A (invited), B, C are stored
            // as B, C, A.
            normalList.AddRange(inviteList);

            ManagerSave.Player.SetSearchFriends(normalList);

            UIHelper.SetActive(TextRefresh, false);
            // The reply's search time, converted from milliseconds, is the countdown end; when it
            // runs out the refresh text reappears and the button is enabled again.
            TimerUI.SetCountdownDateTime(Util.DateTimeHelper.MsToDateTime(_value["search"]["time"].str), () =>
            {
                UIHelper.SetActive(TextRefresh, true);
                UIHelper.SetInteractable(ButtonRefresh, true);
            });
            RefreshFriendList();
            // Disabled after the redraw until the countdown callback enables it again.
            UIHelper.SetInteractable(ButtonRefresh, false);
        });
    }

    private void SendSearchByIdRequestToServer(string playerID)
    {
        int result;
        // Requires nine characters that parse as an int and differ from the player's own ID;
        // anything else shows the search error.
        if (playerID.Length != 9 || !int.TryParse(playerID, out result) || playerID.Equals(ManagerMain.GameMain.PlayerID))
        {
            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Label_SearchFriend"), 
                LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchIdError"));
            return;
        }

        // A player already in the stored results is shown directly, without a request.
        var _tempFriend = ManagerSave.Player.GetSearchFriend(playerID);
        List<global::UGui.FriendInfoData> _allFriends = new List<global::UGui.FriendInfoData>();

        if (_tempFriend == null)
        {
            ManagerConnect.Friend.FindFriend(playerID, _value =>
            {
                string _describe = LocalizeManager.Instance.GetMessage("EventObj_Error");
                if (!ManagerInfo.ServerCallbackCheck(_describe, _value))
                {
                    return;
                }

                var friend = _value["info"];
                _tempFriend = new global::UGui.FriendInfoData();

                //no such player found
                if (string.IsNullOrEmpty(friend["playerinfo"]["player_name"].str))
                {
                    // An empty player_name means no player was found, so nothing is stored and the
                    // current rows stay as they are.
                    return;
                }

                // Existing friends are not shown as search results.
                if(ManagerSave.Player.GetFriend(playerID) != null)
                    return;

                // PlayerID is set from the searched ID before SetData fills the rest.
                _tempFriend.PlayerID = playerID;
                _tempFriend.SetData(friend);

                if (global::UGui.MainGameBasePanel.Instance.IsPlayerIdCahce(strFriendSearchPref, _tempFriend.PlayerID))
                {
                    _tempFriend.IsInvite = 1;
                }
                _allFriends.Add(_tempFriend);
                // Also stored with the search results, so a repeat search for this ID skips the
                // server.
                ManagerSave.Player.GetAddSearchFriend(_tempFriend);
                RefreshFriendList(_allFriends);
            });
        }
        else
        {
            _allFriends.Add(_tempFriend);
            RefreshFriendList(_allFriends);
        }
    }

    void HideList()
    {
        FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, 0);
    }

    /// <summary>
    /// With no argument, redraws the full stored search list; with a list, shows only those
    /// entries, as the ID search does.
    /// </summary>
    void RefreshFriendList(List<global::UGui.FriendInfoData> friendList = null)
    {
        HideList();

        var _allFriends = friendList == null ? ManagerSave.Player.GetSearchFriends(0) : friendList;
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, _allFriends.Count);
        // Rows and entries are paired by index, so the returned row count must not exceed the
        // entry count.
        for (var i = 0; i < GeneralFriendInfos.Count; i++)
        {
            GeneralFriendInfos[i].Refresh(_allFriends[i], DeleteSearch, InviteFriend);
        }
    }

    public void OnInputTextEditOver()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // Searching one's own ID gets its own message here; SendSearchByIdRequestToServer would
        // also reject it, but with the generic error.
        if (TextSearchID.text.Equals(ManagerMain.GameMain.PlayerID))
        {
            MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Label_SearchFriend"), LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchSelf"));
        }
        else
        {
            SendSearchByIdRequestToServer(TextSearchID.text);
        }
    }

    public void OnButtonRefreshList()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendSearchFriendRequestToServer();
    }

    /// <summary>
    /// Flags the entry as invited and passes it to MoveLstSearchFriend before redrawing; an unknown
    /// ID does nothing. Serves both as the row's delete action and as the step after a successful
    /// invite.
    /// </summary>
    public void DeleteSearch(string playerID)
    {
        FriendInfoData searchFriend = ManagerSave.Player.GetSearchFriend(playerID);
        if (searchFriend != null)
        {
            searchFriend.IsInvite = 1;
            ManagerSave.Player.MoveLstSearchFriend(playerID);
            RefreshFriendList();
        }
    }

    public void InviteFriend(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // Only a successful request caches the ID, so later suggestion lists flag this player as
        // invited; a failure changes nothing.
        FriendHelper.SendAskFriendToServer(playerID, (ret)=>
            {
                if (ret)
                {
                    global::UGui.MainGameBasePanel.Instance.SetPlayerIdCahce(strFriendSearchPref, playerID);
                    this.DeleteSearch(playerID);

                }
                else
                {
                    // something wrong
                }
            });
    }

    #endregion
}
