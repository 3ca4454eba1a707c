/*
 * Shows a friend invitation row. After the base row is drawn, delete and accept are enabled only
 * while IsFriend is 0, and the status text is chosen by IsFriend: 0, 1 or 2. Any other value
 * leaves the text empty. SetColor tints both button images.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
  public class FriendNotienUI : GeneralFriendInfo
  {
    public Button ButtonDelete;
    public Button ButtonAccept;
    public Text TextInfo;
    public Image ImageButtonDelete;
    public Image ImageButtonAccept;

    #region Override

    public override void OnRefresh() {
      base.OnRefresh();
      // Subclass drawing is skipped when the base row had no data.
      if (InfoData == null) return;
      ButtonDelete.SetInteractable(InfoData.IsFriend == 0);
      ButtonAccept.SetInteractable(InfoData.IsFriend == 0);

      string inviteeMsg = string.Empty;
      switch (InfoData.IsFriend) {
        case 0:
          inviteeMsg = LocalizeManager.Instance.GetMessage("Button_InviteFriendAccept");
          break;
        case 1:
          inviteeMsg = LocalizeManager.Instance.GetMessage("Button_InviteFriend");
          break;
        case 2:
          inviteeMsg = LocalizeManager.Instance.GetMessage("Button_InviteFriendReject");
          break;
      }
      this.TextInfo.SetText(inviteeMsg);
    }

    #endregion

    public void SetColor(Color inColor) {
      this.ImageButtonDelete.SetColor(inColor);
      this.ImageButtonAccept.SetColor(inColor);
    }
  }
}
