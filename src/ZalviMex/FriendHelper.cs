/*
 * Sends a friend request to another player. If FriendSlot is less than PlayerFriendsAmount, it
 * shows a friend-list-full dialog offering the crystal shop, reports false and sends nothing.
 * Otherwise it can first ask the user to confirm, naming the player. It then calls AskFriend and
 * checks the reply with ManagerInfo.ServerCallbackCheck. The optional callback gets true or false
 * depending on the check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public class FriendHelper
    {
        public FriendHelper()
        {
        }
        
        public static void SendAskFriendToServer(string playerID, System.Action<bool> callback, bool bShowConfirmMessage = false, string inPlayerName = "")
        {
            // For example, 20 slots with 20 friends is not less, so the request goes ahead; 20
            // slots with 21 friends is blocked.
            if(ManagerSave.Player.FriendSlot < ManagerSave.Player.PlayerFriendsAmount)
            {
                UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendFullTitle"), LocalizeManager.Instance.GetMessage("FriendPanel_Message_FriendOver"), (bool ret) =>
                {
                    if(ret)
                    {
                        // Agreeing opens the crystal-package shop page; the result has already
                        // been reported as false either way.
                        SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.CrystalPackage, null);
                    }
                }, new PlayerHaveUI.OwnerKindParam
                {
                    Kind = E_OwnerKind.Crystal
                });
                // Reports false right after the dialog is shown, without waiting for the user's
                // answer.
                if(callback != null)
                {
                    callback(false);
                }
            }
            else
            {
                if(bShowConfirmMessage != false)
                {
                    // The player name fills the message's {0} placeholder; when none is given, an
                    // empty string is used.
                    string text = string.Format(LocalizeManager.Instance.GetMessage("VictoryPanel_AddFriend"), inPlayerName);
                    // The try covers building and showing the dialog. The answer callback and the
                    // server reply run later, outside it.
                    try
                    {
                        UGui.MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), text, (bool ret) =>
                        {
                            if(ret)
                            {
                                ManagerConnect.Friend.AskFriend(playerID, (JSONObject _value) =>
                                {
                                    string err_message = LocalizeManager.Instance.GetMessage("EventObj_Error");
                                    // A failed check reports false and a passed check reports
                                    // true; the localized error text is passed to the check.
                                    if(ManagerInfo.ServerCallbackCheck(err_message, _value, null) == false)
                                    {
                                        if(callback != null)
                                        {
                                            callback(false);
                                        }
                                    }
                                    else
                                    {
                                        if(callback != null)
                                        {
                                            callback(true);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                if(callback != null)
                                {
                                    callback(false);
                                }
                            }
                        }, null);
                    }
                    catch(Exception ex)
                    {
                        UnityEngine.Debug.LogWarning("ShowAddFriendUI exception: " + ex.Message);
                        if(callback != null)
                        {
                            callback(false);
                        }
                    }
                }
                else
                {
                    // The same request and reply handling as the confirmed path, sent without
                    // asking the user.
                    ManagerConnect.Friend.AskFriend(playerID, (JSONObject _value) =>
                    {
                        string err_message = LocalizeManager.Instance.GetMessage("EventObj_Error");
                        if(ManagerInfo.ServerCallbackCheck(err_message, _value, null) == false)
                        {
                            if(callback != null)
                            {
                                callback(false);
                            }
                        }
                        else
                        {
                            if(callback != null)
                            {
                                callback(true);
                            }
                        }
                    });
                }
            }
        }
    }
}
