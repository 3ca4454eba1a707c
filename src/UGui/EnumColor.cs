/*
 * Picks a colour from Colors by index and applies it to Target. An out-of-range index uses the
 * first colour, and a null or empty list changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UGui
{
    public class EnumColor : MonoBehaviour
    {
        public UnityEngine.UI.Graphic Target;

        public List<Color> Colors;

        #region Function

        public void SetColor(int inIndex)
        {
            if (Colors == null || Colors.Count == 0)
                return;

            if (inIndex >= Colors.Count || inIndex < 0)
                inIndex = 0;

            UIHelper.SetColor(Target, Colors[inIndex]);
        }

        #endregion
    }
}
