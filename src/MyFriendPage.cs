/*
 * Runs the "my friends" page: listing friends, deleting them, and gifting a bag item to one friend
 * or to all of them. SendFriendListRequestToServer fetches the list, then RefreshFriendList
 * rebuilds the rows, applies the daily gift reset, updates the hint and re-sorts. Deleting goes
 * DeleteFriend (daily cap and confirm), then SendDeleteRequestToServer, then local removal.
 * Gifting needs a target first: SupperFriend or OnButtonSupperAllCount sets tempFocusPlayer and
 * opens the bag. OnBagItemClick sets tempFocusIcon, and OnSelectItem confirms before
 * SendSupperRequestToServer uses both fields.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MyFriendPage : MonoBehaviour
{
  public GridLayoutGroup FriendInfoContainer;
  public GeneralFriendInfo GeneralFriendPrefab;
  public Image ImageButtonAllSupper;
  public Image ImageButtonSupper;
  public Image ImageButtonDelete;
  public Text TextFriendsCount;
  public SortUI SortUi;
  public SortUI ItemSort;
  public GameObject BagObject;
  public GeneralIconListUI BagListUI;
  public GeneralIcon UnitIcon;
  public Button ButtonAllSupper;
  public FriendInfoPanel FriendInfoPanel;

  public Text FriendPointText;

  /// <summary>
  /// The bag item chosen for gifting; it stays set between openings of the bag so the same item can
  /// be focused again.
  /// </summary>
  private GeneralIcon tempFocusIcon;
  private List<GeneralFriendInfo> GeneralFriendInfos = new List<GeneralFriendInfo>();

  [HideInInspector]
  public bool NeedRefresh = false;

  /// <summary>
  /// The gift target's player ID; an empty string means "all friends not yet gifted".
  /// </summary>
  private string tempFocusPlayer = string.Empty;

  /// <summary>
  /// Both sort widgets are initialised with their sort type and wired to the callbacks below.
  /// </summary>
  private void Start() {
    this.SortUi.Initial(ESortType.SortFriend);
    this.SortUi.OnSortCallback = this.OnSortClicked;
    this.ItemSort.Initial(ESortType.SortItem);
    this.ItemSort.OnSortCallback = this.OnItemSortClicked;
  }

  public void SetPageColor(Color inColor) {
    this.ImageButtonAllSupper.SetColor(inColor);
    this.ImageButtonSupper.SetColor(inColor);
    this.ImageButtonDelete.SetColor(inColor);
    FriendInfoUI[] focuses = FriendInfoContainer.GetComponentsInChildren<FriendInfoUI>();
    for (int i = 0; i < focuses.Length; i++) {
      focuses[i].SetColor(inColor);
    }
  }

  #region Server

  public void SendFriendListRequestToServer() {
    ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.MyFriend, () => this.RefreshFriendList());
  }

  private void SendDeleteRequestToServer(string playerID) {
    int checkInt;
    // The ID must be exactly nine characters, parse as an int, and not be the player's own ID. For
    // example "123456789" passes, while "12345678" or "12345678a" returns without a request.
    if (playerID.Length != 9 || !int.TryParse(playerID, out checkInt) || playerID.Equals(ManagerMain.GameMain.PlayerID)) {
      return;
    }

    ManagerConnect.Friend.DeleteFriend(playerID,
                                       (_value) => {
                                         string errorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                         if (!ManagerInfo.ServerCallbackCheck(errorMessage, _value))
                                           return;
                                         ManagerSave.Player.RemovePlayerFriend(playerID);
                                         // This count is checked against the daily cap in
                                         // DeleteFriend.
                                         ManagerSave.Player.PlayerFriendsDeleteCount++;

                                         RemoveFriendInList(playerID);
                                         ManagerSave.Player.RenewFriendSlot();
                                       });
  }

  private void SendSupperRequestToServer() {
    var friendList = new List<string>();
    // In "all" mode, only friends whose Supped is 0 are collected. If none remain, a message is
    // shown and no request is sent.
    if (this.tempFocusPlayer == string.Empty) {
      var playerFriendList = ManagerSave.Player.GetPlayerFriends();
      foreach (FriendInfoData playerInfo in playerFriendList) {
        if (playerInfo.Supped == 0) {
          friendList.Add(playerInfo.PlayerID);
        }
      }
      if (friendList.Count == 0) {
        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_SupperFriendAll"),
                               LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoFriend"));
        return;
      }
    } else {
      int checkInt;
      // A single target goes through the same nine-digit check as deletion.
      if (this.tempFocusPlayer.Length != 9 || !int.TryParse(this.tempFocusPlayer, out checkInt)) {
        return;
      }
      friendList.Add(this.tempFocusPlayer);
    }

    // tempFocusIcon must not be null here; OnSelectItem only reaches this method after checking
    // it.
    ManagerConnect.Friend.FriendGift(this.tempFocusIcon.DataId, friendList, (_value) => {
      var errorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
      if (!ManagerInfo.ServerCallbackCheck(errorMessage, _value))
        return;

      // friendList is reused. It is refilled with only those IDs from the reply's "list" that
      // exist locally, each marked Supped = 1. It then drives the row refresh and the re-sort
      // below.
      friendList.Clear();
      JSONObject listNode;
      for (int i = 0; i < _value["list"].Count; i++) {
        listNode = _value["list"][i];
        var friend = ManagerSave.Player.GetFriend(listNode.str);
        if (friend != null) {
          friend.Supped = 1;
          friendList.Add(listNode.str);
        }
      }

      if (_value.HasField("item")) {
        var itemNode = _value["item"];
        // A positive surplusNum sets the item's remaining count; zero or less removes the item by
        // its data ID.
        if (itemNode["surplusNum"].IntNum > 0) {
          ManagerSave.GameSave.UpdateItem(itemNode["id"].IntNum, itemNode["surplusNum"].IntNum);
        } else {
          ManagerSave.GameSave.DecItemByDataID(itemNode["id"].IntNum);
        }
      }

      if (_value.HasField("reward")) {
        // The reward panel opens only when the reply carries a non-empty reward.
        if (_value["reward"].Count > 0) {
          var logParam = new LogParam() {
            Event = eTrackerEvent.Friend.ToString(),
            Action = "FriendGift",
            Label = string.Empty,
            Value = 0
          };
          var rewardData = ManagerSave.Player.UpdateReward(_value["reward"], logParam);
          var panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
          panel.Refresh(rewardData);
        }
      }

      foreach (string friend in friendList) {
        var friendInfoUI = GeneralFriendInfos.Find(x => x.InfoData.PlayerID == friend);
        if (friendInfoUI != null) {
          ((FriendInfoUI)friendInfoUI).RefreshSupperStatus();
        }
      }

      // When more than one friend was gifted, sort kind is reset to 0 and a descending sort is
      // triggered.
      if (friendList.Count > 1) {
        this.SortUi.SortKind = 0;
        this.SortUi.OnSortButtonDescClicked();
      }
      
      this.RefreshNotify();
      // The bag is hidden once the gift is processed.
      this.BagListUI.SetActive(false);
    });
  }

  #endregion

  private void HideList() {
    // The same child lookup used by RefreshFriendList is called with a count of zero before the
    // rows are rebuilt.
    FriendInfoContainer.gameObject.GetComponentsInChildren<GeneralFriendInfo>(this.GeneralFriendPrefab, 0);
  }

  private void RefreshFriendList() {
    this.HideList();

    var isGiftReset = false;
    // The stored reference time is advanced by 86400000 ms, one day, once it has passed. For
    // example, a stored value of 1000 becomes 86401000. Only one day is added per call, so after
    // several days the reset fires again on later refreshes.
    if ((Util.DateTimeHelper.DateTimeNow - Util.DateTimeHelper.GetDateTime(ManagerSave.Player.PlayerFriendsGiftRefTime)).TotalSeconds > 0) {
      ManagerSave.Player.PlayerFriendsGiftRefTime = (System.Int64.Parse(ManagerSave.Player.PlayerFriendsGiftRefTime) + 86400000L).ToString();
      isGiftReset = true;
    }

    var playerFriends = ManagerSave.Player.GetPlayerFriends();

    this.GeneralFriendInfos = this.FriendInfoContainer.gameObject.GetComponentsInChildren<GeneralFriendInfo>(this.GeneralFriendPrefab, playerFriends.Count);

    for (int i = 0; i < GeneralFriendInfos.Count; i++) {
      if (isGiftReset) {
        // After a reset, every listed friend can be gifted again.
        playerFriends[i].Supped = 0;
      }
      GeneralFriendInfos[i].Refresh(playerFriends[i], this.DeleteFriend, this.SupperFriend);
    }

    this.RefreshNotify();
    ManagerSave.Player.RenewFriendSlot();
    // The current sort is reapplied; OnSortClicked ignores an option with an empty name.
    OnSortClicked(SortUi.CurrentOption, SortUi.SortDir);
  }

  private void RefreshNotify() {
    var isNotify = false;
    var playerFriends = ManagerSave.Player.GetPlayerFriends();
    foreach (var item in playerFriends) {
      // The flag becomes true at the first friend with Supped 0, and the loop stops there.
      isNotify = (item.Supped == 0 || isNotify);
      if (isNotify) {
        break;
      }
    }

    // The gift-all button is usable only with at least one friend and at least one not yet gifted.
    // The same flag drives the page tab's hint.
    this.ButtonAllSupper.SetInteractable(playerFriends.Count > 0 && isNotify);
    this.FriendInfoPanel.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.MyFriend, isNotify);
  }

  #region Sort

  public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir) {
    if (string.IsNullOrEmpty(inSortOption.Name)) {
      return;
    }
    this.FriendInfoContainer.gameObject.SortChilds<GeneralFriendInfo, FriendInfoData>(inSortOption, inSortDir);
  }

  public void OnItemSortClicked(SortOption inSortOption, ESortDirection inSortDir) {
    this.BagObject.SortChilds<GeneralIcon, unitItem>(inSortOption, inSortDir);
  }
  #endregion

  private void UpdatePlayerBag() {
    this.BagListUI.SetActive(true);

    // lastTab is the data ID of the previous focus, or 0. That item is focused again if it is
    // still in the bag; otherwise the first icon is focused.
    var lastTab = this.tempFocusIcon == null ? 0 : this.tempFocusIcon.DataId;
    var itemList = ManagerSave.Player.Items;
    this.BagListUI.Refresh(itemList);
    // With an empty bag nothing is focused, and tempFocusIcon keeps its previous value.
    if (itemList.Count > 0) {
      var focusIcon = this.BagListUI.Icons[0];
      if (lastTab > 0) {
        var lastFocusIcon = this.BagListUI.Icons.Find(x => x.DataId == lastTab);
        if (lastFocusIcon != null) {
          focusIcon = lastFocusIcon;
        }
      }
      this.SetBagIconFocus(focusIcon);
    }
  }

  private void SetBagIconFocus(GeneralIcon inIcon) {
    this.BagListUI.SetFocus(inIcon);
    this.tempFocusIcon = inIcon;
  }

  #region Client

  public void OnButtonAddFriendCount() {
    SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
  }

  #endregion

  #region Delete

  public void DeleteFriend(string playerID) {
    UIAudioHelper.Play(eAudioType.Enter);

    // The delete counter uses the same daily rollover as gifting: the count goes back to 0 and the
    // reference time moves forward one day.
    if (Util.DateTimeHelper.DateTimeNow.Subtract(Util.DateTimeHelper.GetDateTime(ManagerSave.Player.PlayerFriendsDelRefTime)).TotalSeconds > 0) {
      ManagerSave.Player.PlayerFriendsDeleteCount = 0;
      ManagerSave.Player.PlayerFriendsDelRefTime = (System.Int64.Parse(ManagerSave.Player.PlayerFriendsDelRefTime) + 86400000L).ToString();
    }

    // The cap defaults to 5 unless the game data parameter "FriendDeleteCount" overrides it. With
    // 5, a sixth delete on the same day sees a count of 5 and gets the over-limit message.
    int delCount = 5;
    delCount = (int)ManagerData.GameData.GetParameterValue("FriendDeleteCount", delCount);
    if (ManagerSave.Player.PlayerFriendsDeleteCount >= delCount) {
      MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteTitle"),
                             string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteOver"), delCount));
    } else {
      MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_DeleteTitle"),
                                    LocalizeManager.Instance.GetMessage("FriendPanel_Message_Delete"),
                                    (result) => {
                                      if (result) {
                                        this.SendDeleteRequestToServer(playerID);
                                      }
                                    });
    }
  }


  private void RemoveFriendInList(string inID) {
    var item = GeneralFriendInfos.Find(x => x.InfoData.PlayerID == inID);
    // The row is removed only when both the row and a UI_ScrollRectOcclusion parent are found;
    // otherwise the saved list loses the friend but the row stays.
    var container = FriendInfoContainer.GetComponentInParent<UI_ScrollRectOcclusion>();
    if (item != null && container != null) {
      GeneralFriendInfos.Remove(item);
      container.RemoveItem(item.gameObject.GetComponent<RectTransform>());
    }
  }

  #endregion

  #region Supper

  public void SupperFriend(string playerID) {
    UIAudioHelper.Play(eAudioType.Enter);
    this.tempFocusPlayer = playerID;
    this.UpdatePlayerBag();
  }

  public void OnButtonSupperAllCount() {
    UIAudioHelper.Play(eAudioType.Enter);
    this.tempFocusPlayer = string.Empty;
    this.UpdatePlayerBag();
  }

  public void OnSelectItem() {
    UIAudioHelper.Play(eAudioType.Enter);

    // The title key depends on whether the target is all friends or one friend.
    var title = LocalizeManager.Instance.GetMessage(this.tempFocusPlayer == string.Empty ? "Button_SupperFriendAll" : "Button_SupperFriendOne");
    if (this.tempFocusIcon == null) {
      MessageBox.ShowMessage(title,
                             LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChooseItem"));
    } else {
      var message = string.Empty;
      if (this.tempFocusPlayer == string.Empty) {
        message = LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperAll");
      } else {
        // If the single target is no longer a friend, a message is shown and no confirmation
        // appears.
        var player = ManagerSave.Player.GetFriend(this.tempFocusPlayer);
        if (player != null) {
          message = string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperOne"), player.PlayerName);
        } else {
          MessageBox.ShowMessage(title,
                                 LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChoosePlayer"));
          return;
        }
      }
      MessageBox.ShowConfirmMessage(title,
                                    message,
                                    (result) => {
                                      if (result) {
                                        this.SendSupperRequestToServer();
                                      }
                                    });
    }
  }

  public void OnBagItemClick(GeneralIcon inIcon) {
    UIAudioHelper.Play(eAudioType.Select);

    this.SetBagIconFocus(inIcon);
  }

  #endregion

}
