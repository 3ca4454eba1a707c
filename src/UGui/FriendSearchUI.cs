/*
 * Shows a search result row. After the base row is drawn, the invite button is enabled and
 * labelled "send" only while IsInvite is 0; any other value shows the "sent" label. SetColor tints
 * both button images.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
  public class FriendSearchUI : GeneralFriendInfo
  {
    public Button ButtonInvite;
    public Text TextInvite;
    public Image ImageButtonInvite;
    public Image ImageButtonDelete;

    #region Override

    public override void OnRefresh() {
      base.OnRefresh();
      if (InfoData == null) return;
      ButtonInvite.SetInteractable(InfoData.IsInvite == 0);
      TextInvite.SetText(InfoData.IsInvite == 0 ? LocalizeManager.Instance.GetMessage("Button_SendInviteFriend") : LocalizeManager.Instance.GetMessage("Button_SendInvitedFriend"));
    }

    #endregion

    public void SetColor(Color inColor) {
      this.ImageButtonInvite.SetColor(inColor);
      this.ImageButtonDelete.SetColor(inColor);
    }
  }
}
