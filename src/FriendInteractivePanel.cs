/*
 * Fills a container with one FriendInteractiveInfo per saved friend each time the panel is
 * enabled, and shows the no-friend text when the list is empty. The sort callback reorders those
 * children. Clicking an entry sends a visit request for that friend. On a successful reply the
 * panel opens the loading panel and the friend's pet room, then closes itself.
 */
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 好友互動
/// </summary>
public class FriendInteractivePanel : BaseUiPanel
{
  public const string Name = "UGuiPrefabs/FriendInteractivePanel";

  public GridLayoutGroup FriendInfoContainer;
  public FriendInteractiveInfo GeneralFriendPrefab;
  public Text TextNoFriend;

  private List<FriendInteractiveInfo> GeneralFriendInfos = new List<FriendInteractiveInfo>();

  private void OnEnable() {
    var friendList = ManagerSave.Player.GetPlayerFriends();

    // The container is asked for as many items as there are friends, built from the prefab. The
    // loop below indexes friendList with the same i, so the returned list must not be longer than
    // friendList.
    GeneralFriendInfos = FriendInfoContainer.gameObject.GetComponentsInChildren(GeneralFriendPrefab, friendList.Count);
    for (int i = 0; i < GeneralFriendInfos.Count; i++) {
      GeneralFriendInfos[i].Refresh(friendList[i]);
    }
    this.TextNoFriend.SetActive(friendList.Count == 0);
  }

  #region Sort

  public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir) {
    // A sort option with an empty name is ignored, so nothing is reordered.
    if (string.IsNullOrEmpty(inSortOption.Name)) {
      return;
    }
    this.FriendInfoContainer.gameObject.SortChilds<FriendInteractiveInfo, FriendInfoData>(inSortOption, inSortDir);
  }

  #endregion

  #region Button

  public void OnButtonFriendInteractiveClicked(FriendInteractiveInfo inData) {
    // The item's Data must hold a FriendInfoData; the explicit cast throws for any other type.
    this.SendFriendListRequestToServer((FriendInfoData)inData.Data);
  }

  public void OnButtonCloseClicked() {
    UIAudioHelper.Play(eAudioType.Cancel);
    this.ClosePanel();
  }

  #endregion

  #region Server
  public void SendFriendListRequestToServer(FriendInfoData inData) {
    ManagerConnect.Friend.FriendVisit(inData.PlayerID,
                                      (_value) => {
                                        string errorMessage = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                        // When the reply fails the check, the callback returns and
                                        // this panel stays open.
                                        if (!ManagerInfo.ServerCallbackCheck(errorMessage, _value))
                                          return;
                                        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel");
                                        // The loading panel is shown with the leave-scene
                                        // parameter before the pet room panel receives the raw
                                        // reply and the friend's ID, name and shiny flag.
                                        panel.Refresh(LoadingParam.LeaveSceneParam);
                                        FriendPetRoomPanel fPetPanel = CanvasControl.Instance.ShowPanel<FriendPetRoomPanel>("UGuiPrefabs/FriendPetRoomPanel");
                                        fPetPanel.ShowPanel(_value, inData.PlayerID, inData.PlayerName, inData.IsShiny);

                                        this.ClosePanel();
                                      });
  }


  #endregion
}
