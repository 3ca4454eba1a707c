/*
 * Friend-list entry with a support button and an interaction button. Refresh sets the support
 * button from InfoData.Supped: interactable, with one label, when it is zero; non-interactable,
 * with another label, otherwise. The interaction button opens the friend's pet room with this
 * entry's data and closes the friend info panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FriendInfoUI : GeneralFriendInfo
    {
        public UnityEngine.UI.Button ButtonSupper;
        public UnityEngine.UI.Text TextSupper;
        public UnityEngine.UI.Image ImageButtonDelete;
        public UnityEngine.UI.Image ImageButtonSupport;
        
        public override void OnRefresh()
        {
            base.OnRefresh();
            // RefreshSupperStatus reads InfoData without checking it, so OnRefresh skips it when
            // there is no data. Direct callers must make sure data is set.
            if(base.InfoData == null)
            {
                return;
            }
            this.RefreshSupperStatus();
        }
        
        public void RefreshSupperStatus()
        {
            UGui.UIHelper.SetInteractable(this.ButtonSupper, base.InfoData.Supped == 0);
            // A nonzero Supped uses the "Button_SupperFriend" key and zero uses
            // "Button_SupperFriendOne".
            UGui.UIHelper.SetText(this.TextSupper, (base.InfoData.Supped != 0) ? LocalizeManager.Instance.GetMessage("Button_SupperFriend") : LocalizeManager.Instance.GetMessage("Button_SupperFriendOne"));
        }
        
        public void SetColor(UnityEngine.Color inColor)
        {
            UGui.UIHelper.SetColor(this.ImageButtonDelete, inColor);
            UGui.UIHelper.SetColor(this.ImageButtonSupport, inColor);
        }
        
        public void OnButtonFriendInteractiveClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            this.SendFriendListRequestToServer(base.InfoData);
        }
        
        public void SendFriendListRequestToServer(UGui.FriendInfoData inData)
        {
            UGui.FriendPetRoomPanel childPanel = UGui.CanvasControl.Instance.ShowPanel< UGui.FriendPetRoomPanel >("UGuiPrefabs/FriendPetRoomPanel", null);
            childPanel.SendFriendListRequestToServer(inData);
            // The friend info panel is closed only after the pet room has been opened and given
            // its data.
            FriendInfoPanel parentPanel = UGui.CanvasControl.Instance.FindPanel< FriendInfoPanel >();
            if(parentPanel != null)
            {
                parentPanel.ClosePanel(null);
            }
        }
    }
}
