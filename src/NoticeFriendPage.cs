/*
 * Runs the incoming friend-invite page: it lists pending invites from ManagerSave.Player, lets the
 * player accept or reject one or all of them, and keeps the invite counter, the accept-all and
 * reject-all buttons and the page hint in step. Accept and reject go through
 * ManagerConnect.Friend, and their callbacks update the saved invite and friend lists before
 * rebuilding the rows with RefreshInviteList. Accepting is blocked while the friend slots are
 * full; a confirm box offers the crystal shop instead. Limits are read from game parameters in
 * Start, with the field values as fallbacks.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class NoticeFriendPage : MonoBehaviour
{
    #region public variables
    public GridLayoutGroup FriendInfoContainer;
    public GeneralFriendInfo GeneralFriendPrefab;
    /// <summary>
    /// Rows currently bound to invites; reassigned on every RefreshInviteList.
    /// </summary>
    private List<GeneralFriendInfo> GeneralFriendInfos;
    public Image ImageButtonRejectAll;
    public Image ImageButtonAcceptAll;
    public Image ImageButtonAccept;
    public Image ImageButtonDelete;

    public Text TextInviteCount;
    public Button ButtonAllReject;
    public Button ButtonAllAccept;
    public FriendInfoPanel FriendInfoPanel;

    public bool NeedRefresh = false;

    #endregion

    #region protected and private variables

    /// <summary>
    /// Passed to GetParameterValue in Start as fallbacks and overwritten by its results.
    /// </summary>
    private int MaxFriendCount = 5;
    private int MaxCount = 100;
    private int AddCount = 5;
    /// <summary>
    /// Starts at 0, so the counter reads 0/0 until Start loads FriendInviteMax.
    /// </summary>
    private int InviteMaxCount;

    #endregion

    /// <summary>
    /// Tints the four action buttons and every FriendNotienUI under the container, then redraws the
    /// counter.
    /// </summary>
    internal void SetPageColor(Color inColor)
    {
        UIHelper.SetColor(ImageButtonRejectAll, inColor);
        UIHelper.SetColor(ImageButtonAcceptAll, inColor);
        UIHelper.SetColor(ImageButtonAccept, inColor);
        UIHelper.SetColor(ImageButtonDelete, inColor);
        var slotUis = FriendInfoContainer.GetComponentsInChildren<FriendNotienUI>();
        foreach (var t in slotUis)
        {
            t.SetColor(inColor);
        }
        RefreshInviteCount();
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so the first RefreshInviteList ran with InviteMaxCount
    /// still 0; the closing RefreshInviteCount redraws the counter with the loaded limit.
    /// </summary>
    void Start()
    {
        MaxFriendCount = (int)ManagerData.GameData.GetParameterValue("FriendMin", MaxFriendCount);
        AddCount = (int)ManagerData.GameData.GetParameterValue("FriendAdd", AddCount);
        MaxCount = (int)ManagerData.GameData.GetParameterValue("FriendMax", MaxCount);
        InviteMaxCount = (int)ManagerData.GameData.GetParameterValue("FriendInviteMax", InviteMaxCount);
        RefreshInviteCount();
    }

    void OnEnable()
    {
        RefreshInviteList();
    }

    public void SendInviteRequestToServer()
    {
        // Fetches invites from the server, with RefreshInviteList passed as the callback.
        ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.NoticeFriend, RefreshInviteList);
    }

    /// <summary>
    /// An empty playerID sends an empty list, which is how accept-all is requested; otherwise only
    /// that one ID is sent.
    /// </summary>
    private void SendAgreeRequestToServer(string playerID = "")
    {
        // Slots count as full when used slots reach or exceed FriendSlot, e.g. 20 friends with 20
        // slots; the shop prompt is shown and nothing is sent.
        if (ManagerSave.Player.FriendSlot <= ManagerSave.Player.PlayerFriendsAmount)
        {
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"), LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"),
                isOk => {
                    if (isOk)
                    {
                        SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
                    }
                }, new PlayerHaveUI.OwnerKindParam{ Kind = E_OwnerKind.Crystal });
            return;
        }

        int result;
        List<string> _friendList = new List<string>();
        if (!string.IsNullOrEmpty(playerID))
        {
            // IDs must be exactly nine characters that parse as an int, e.g. "123456789";
            // "12345678" is rejected with the search error message.
            if (playerID.Length != 9 || !int.TryParse(playerID, out result))
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Friends"), 
                    LocalizeManager.Instance.GetMessage("FriendPanel_Message_SearchIdError"));
                return;
            }
            _friendList.Add(playerID);
        }

        ManagerConnect.Friend.AgreeFriend(_friendList, (_value) =>  
        {
            string _describe = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (!ManagerInfo.ServerCallbackCheck(_describe, _value))
            {
                return;
            }

            //Get friend list after someone accepted.
            {
                // The reply's "list" names the IDs accepted; each is removed from the saved
                // invites and, when it was found there, added to the friends list.
                for (int i = 0; i < _value["list"].Count; i++)
                {
                    var _addFriend = ManagerSave.Player.RemoveInviteFriend(_value["list"][i].str);
                    if (_addFriend != null)
                    {
                        ManagerSave.Player.GetAddFriend(_addFriend);
                    }
                }
            }

            RefreshInviteList();
            ManagerSave.Player.RenewFriendSlot();
        });
    }

    private void SendDisagreeRequestToServer(string playerID = "")
    {
        List<string> _friendList = new List<string>();
        // As with accepting, an empty playerID means reject all; an invalid ID returns silently
        // here, without the error box that accepting shows.
        if (playerID != string.Empty)
        {
            int result;
            if (playerID.Length != 9 || !int.TryParse(playerID, out result))
            {
                return;
            }

            _friendList.Add(playerID);
        }

        ManagerConnect.Friend.DisagreeFriend(_friendList, (_value) =>
        {
            string _describe = LocalizeManager.Instance.GetMessage("EventObj_Error");
            if (!ManagerInfo.ServerCallbackCheck(_describe, _value))
            {
                return;
            }

            //Delet friend invite after someone rejected.
            if (_friendList.Count > 0)
            {
                // A single rejection removes just that invite; reject-all clears the saved invites
                // by replacing them with an empty list.
                foreach (var t in _friendList)
                {
                    ManagerSave.Player.RemoveInviteFriend(t);
                }
            }
            else
            {
                ManagerSave.Player.SetInviteFriends(new List<FriendInfoData>());
            }



            RefreshInviteList();
        });
    }

    void HideList()
    {
        // Called with a count of 0 to reset the rows before RefreshInviteList requests one row per
        // invite.
        FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, 0);
    }

    #region PageBest

    public void RefreshInviteList()
    {
        HideList();

        var _friendList = ManagerSave.Player.PickInviteFriends();
        GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, _friendList.Count);
        // Rows and invites are paired by index, so this relies on the returned row count not
        // exceeding the invite count.
        for (var i = 0; i < GeneralFriendInfos.Count; i++)
        {
            GeneralFriendInfos[i].Refresh(_friendList[i], RejectInvite, AcceptInvite);
        }
        // Accept-all and reject-all are disabled when there are no invites.
        UIHelper.SetInteractable(ButtonAllReject, _friendList.Count > 0);
        UIHelper.SetInteractable(ButtonAllAccept, _friendList.Count > 0);
        RefreshInviteCount();

        // The page tab's hint stays on while any invite remains.
        FriendInfoPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.NoticeFriend, ManagerSave.Player.InviteFriendsAmount > 0);
    }

    private void RefreshInviteCount()
    {
        // Clamps the shown count to the limit: 7 invites with a limit of 5 shows 5/5, while 3
        // invites shows 3/5.
        var _friendCount = ManagerSave.Player.InviteFriendsAmount < InviteMaxCount ? ManagerSave.Player.InviteFriendsAmount : InviteMaxCount;
        UIHelper.SetText(TextInviteCount, string.Format("{0}/{1}", _friendCount, InviteMaxCount));
    }

    public void OnButtonAllAccept()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendAgreeRequestToServer();
    }

    public void OnButtonAllReject()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendDisagreeRequestToServer();
    }

    public void RejectInvite(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        SendDisagreeRequestToServer(playerID);
    }

    public void AcceptInvite(string playerID)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // Checks slots up front with the same condition SendAgreeRequestToServer uses, so a full
        // list goes straight to the shop prompt.
        if (ManagerSave.Player.PlayerFriendsAmount < ManagerSave.Player.FriendSlot)
        {
            SendAgreeRequestToServer(playerID);
        }
        else
        {
            OnButtonAddFriendCount();
        }
    }

    /// <summary>
    /// Same confirm box SendAgreeRequestToServer shows when slots are full; confirming opens the
    /// crystal package page of the shop.
    /// </summary>
    private void OnButtonAddFriendCount()
    {
        MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"), 
            LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"),
        isOk =>
        {
            if (isOk)
            {
                SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
            }
        }, new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Crystal });
    }

    #endregion
}
