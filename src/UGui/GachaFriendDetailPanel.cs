/*
 * After the base class focuses an icon, fills TextKind with the localized text keyed "OwnerKind_"
 * plus the icon's Kind as an integer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>抽卡/寵物繁殖的 物件詳細內容</summary>
    public class GachaFriendDetailPanel : GachaDetailPanel
    {
        public const string Name = "UGuiPrefabs/GachaFriendDetailPanel";

        public Text TextKind;

        #region override method
        public override void SetFocusIcon(GeneralIcon inIcon)
        {
            base.SetFocusIcon(inIcon);

            UIHelper.SetText(TextKind, LocalizeManager.Instance.GetMessage("OwnerKind_"+(int)inIcon.Kind));
        }
        #endregion
    }
}
