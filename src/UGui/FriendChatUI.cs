/*
 * Friend-list entry used for chat. It adds a selection marker and a new-message marker, and each
 * one's state is simply whether its GameObject is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FriendChatUI : GeneralFriendInfo
    {
        public UnityEngine.GameObject SelectObject;
        public UnityEngine.GameObject HaveNewObject;
        
        public bool Select
        {
            get
            {
                return UGui.UIHelper.GetActive(this.SelectObject);
            }
            set
            {
                UGui.UIHelper.SetActive(this.SelectObject, value);
            }
        }
        
        public bool New
        {
            get
            {
                return UGui.UIHelper.GetActive(this.HaveNewObject);
            }
            set
            {
                UGui.UIHelper.SetActive(this.HaveNewObject, value);
            }
        }
        
        public override void OnRefresh()
        {
            base.OnRefresh();
            // Both markers are cleared on every refresh, so a reused entry never shows a previous
            // friend's state.
            this.Select = false;
            this.New = false;
        }
    }
}
