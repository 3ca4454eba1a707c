/*
 * Displays one guild flag. Shape, fill colour and outline colour come from enum indices, and a
 * focus effect is toggled on selection.
 */
using UnityEngine;

using UGui;

namespace ZalviMex
{
    public class GuildFlagIcon : MonoBehaviour
    {
        public EnumIcon FlagIcon;
        public EnumColor FlagColor;
        public EnumColor OutlineColor;

        public GameObject FocusVfx;
        
        /// <summary>
        /// Set by the owning panel, which compares it with the chosen index to place the focus.
        /// </summary>
        public int Index { get; protected set; }

        public void Refresh(int inFlag, int inColor)
        {
            // Fill and outline always share the same colour index.
            SetFlag(inFlag);
            SetColor(inColor);
        }

        public void SetFlag(int inFlag)
        {
            UIHelper.SetEnum(FlagIcon, inFlag);
        }

        public void SetColor(int inColor)
        {
            UIHelper.SetEnum(FlagColor, inColor);
            UIHelper.SetEnum(OutlineColor, inColor);
        }

        public void SetFocus(bool inActive)
        {
            UIHelper.SetActive(FocusVfx, inActive);
        }

        public void SetIndex(int inIdx)
        {
            Index = inIdx;
        }
    }
}
