/*
 * Lets the player choose a bag item to send to the friends in the support map, then applies the
 * server's reply to the local save. Refresh stores the map and the callback and focuses the first
 * bag icon; each click moves the focus. OnSelectItem either ends at once, warns when no item is
 * focused, or asks for confirmation listing every friend name. After the player confirms, the
 * request sends the focused item's id and the map's keys. The reply marks friends as supported and
 * updates the item count and rewards. Every path that ends the panel goes through NotifyCallback,
 * which runs the callback and then closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class ItemSupportPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ItemSupportPanel";

        public GeneralIconListUI PlayerPackagePage;

        public GameObject PlayerPackageObject;

        public SortUI PlayerPackageSort;

        public Button OkButton;

        public Button CancelButton;

        /// <summary>
        /// Keys are sent to the server as the friend list; values are the names joined into the
        /// confirmation message.
        /// </summary>
        private Dictionary<string, string> mSupportMap = new Dictionary<string, string>();

        private GeneralIcon tempFocusIcon;

        private Action Callback;

        /// <summary>
        /// Sets up the sort bar for item preparation and sorts once on start. Later sort choices
        /// arrive through OnItemSortClicked.
        /// </summary>
        private void Start()
        {
            PlayerPackageSort.Initial(ESortType.SortItemPrepare);
            PlayerPackageSort.OnSortCallback = OnItemSortClicked;
            PlayerPackageSort.gameObject.SetActive(true);
            PlayerPackageSort.DoSort();
        }

        private void OnDestroy()
        {
            tempFocusIcon = null;
            Callback = null;
            mSupportMap = null;
        }

        /// <summary>
        /// The empty override means the back button does nothing here.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // 不做事情
        }

        public void Refresh(Dictionary<string, string> inIdList, Action inCallback)
        {
            Callback = inCallback;

            // The caller's dictionary is stored by reference, so changes the caller makes to it
            // later are seen here.
            mSupportMap = inIdList;

            if (PlayerPackagePage != null)
            {
                PlayerPackagePage.Refresh(ManagerSave.Player.Items);
                // With an empty bag, no icon gets focus and tempFocusIcon keeps its earlier value.
                if (PlayerPackagePage.Icons.Count > 0)
                {
                    tempFocusIcon = PlayerPackagePage.Icons[0];
                    tempFocusIcon.Focus = true;
                }
            }
        }

        /// <summary>
        /// Only one icon holds focus at a time: the old icon is unfocused before the new one is
        /// focused. A null icon simply clears the focus.
        /// </summary>
        public void OnBagItemClick(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);

            if (tempFocusIcon != null)
            {
                tempFocusIcon.Focus = false;
            }

            tempFocusIcon = inIcon;

            if (tempFocusIcon != null)
            {
                tempFocusIcon.Focus = true;
            }
        }

        public void OnItemSortClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            // Reorders the child GeneralIcon objects by their unitItem data, using the chosen
            // option and direction.
            PlayerPackageObject.SortChilds<GeneralIcon, unitItem>(inSortOption, inSortDir);
        }

        public void OnSelectItem( bool bSupport  )
        {            
            UIAudioHelper.Play(bSupport ? eAudioType.Decide : eAudioType.Cancel);

            // 不支援
            if (!bSupport || mSupportMap.Count == 0)
            {
                // 直接送至server
                NotifyCallback();
                return;
            }

            // 找不到物品
            if (tempFocusIcon == null)
            {
                MessageBox.ShowMessage( LocalizeManager.Instance.GetMessage("Button_SupperFriendOne")
                                      , LocalizeManager.Instance.GetMessage("FriendPanel_Message_NoChooseItem"));
                return;
            }

            // 詢問是否送出
            var franNameList = "";
            // Joins the names with ", ". For names A, B and C the result is "A, B, C"; the first
            // name gets no separator because the string is still empty.
            foreach (var friendName in mSupportMap.Values)
            {
                if (!string.IsNullOrEmpty(franNameList))
                {
                    franNameList += ", ";
                }
                franNameList += friendName;
            }

            // The request is sent only when the player confirms; cancelling the dialog leaves the
            // panel open and does not run the callback.
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("Button_SupperFriendOne"),
                                          string.Format(LocalizeManager.Instance.GetMessage("FriendPanel_Message_SupperOne"), franNameList),
                    (isOk) =>
                            {
                                if (isOk)
                                {
                                    SendSupperRequestToServer();
                                }
                            });
        }

        /// <summary>
        /// 將贈送的links送到server
        /// </summary>
        private void SendSupperRequestToServer()
        {
            // An empty map sends nothing and just ends the panel.
            if (mSupportMap.Count == 0)
            {
                NotifyCallback();
                return;
            }

            ManagerConnect.Friend.FriendGift(
                tempFocusIcon.DataId,
                new List<string>(mSupportMap.Keys),
                (_value) =>
                {
                    var warnStr = LocalizeManager.Instance.GetMessage("EventObj_Error");
                    // A reply that fails the server check still ends the panel, after
                    // ServerCallbackCheck receives the EventObj_Error message.
                    if (!ManagerInfo.ServerCallbackCheck(warnStr, _value))
                    {
                        NotifyCallback();
                        return;
                    }

                    // A missing or empty list ends the panel here, so the item and reward sections
                    // are skipped too.
                    if (!_value.HasField("list") || _value["list"].Count == 0)
                    {
                        NotifyCallback();
                        return;
                    }

                    // 將有贈送成功的name設定起來
                    for (int i = 0; i < _value["list"].Count; i++)
                    {
                        // Each entry is a friend's full name. Names with no local friend are
                        // skipped; a matching friend gets Supped set to 1.
                        var friendFullName = _value["list"][i].str;

                        var updateFriend = ManagerSave.Player.GetFriend(friendFullName);

                        if (updateFriend != null)
                        {
                            updateFriend.Supped = 1;
                        }
                    }

                    // 如果不為null，則此道具還有剩
                    if (_value.HasField("item"))
                    {
                        var updateItem = _value["item"];
                        var updateId = updateItem["id"].IntNum;
                        var updateNum = updateItem["surplusNum"].IntNum;

                        // A surplusNum above zero sets the item's remaining count; zero or less
                        // removes the item by its data id.
                        if (updateNum > 0)
                        {
                            ManagerSave.GameSave.UpdateItem(updateId, updateNum);
                        }
                        else
                        {
                            ManagerSave.GameSave.DecItemByDataID(updateId);
                        }

                    }

                    // 是否有獲得新禮物
                    if (_value.HasField("reward") && _value["reward"].Count > 0)
                    {
                        // Rewards are logged under the Friend tracker event with the action
                        // FriendGift.
                        ManagerSave.Player.UpdateReward(_value["reward"], new LogParam() { Event = eTrackerEvent.Friend.ToString(), Action = "FriendGift", Label = string.Empty, Value = 0 });
                    }

                    NotifyCallback();
                });
        }

        /// <summary>
        /// The callback runs before ClosePanel is called.
        /// </summary>
        private void NotifyCallback()
        {
            if (Callback != null)
            {
                Callback();
            }

            ClosePanel();
        }
    }
}
