/*
 * Sets an Outline's effect colour from a colour list assigned in the inspector, chosen by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EnumOutlineColor : MonoBehaviour
    {
        public Outline Target;
        public List<Color> Colors;

        public void SetColor(int inIndex)
        {
            // A null or empty list, or an index at or past the end, leaves the current colour
            // unchanged.
            if (Colors == null
                || Colors.Count == 0
                || inIndex >= Colors.Count)
                return;

            Target.effectColor = Colors[inIndex];
        }
    }
}
