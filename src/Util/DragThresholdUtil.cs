using UnityEngine;
using UnityEngine.EventSystems;

namespace Util
{
    public class DragThresholdUtil : MonoBehaviour
    {
        /// <summary>
        /// Not read; the density base is the literal 160.
        /// </summary>
        public float MagicNumber = 160;

        public int DefaultValue = 5;

        public int MaxValue = 30;

        // Use this for initialization
        void Start()
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                Debug.LogWarning("EventSystem not found: DragThresholdUtil failed.");
                return;
            }

            int newDragThreshold = eventSystem.pixelDragThreshold;
            // Scales the threshold from a 160 dpi baseline, e.g. 5 at 480 dpi becomes 15; a dpi of
            // 0 yields 0, which the clamp lifts to DefaultValue.
            newDragThreshold = (int)(newDragThreshold*Screen.dpi/160f);
            eventSystem.pixelDragThreshold = Mathf.Clamp(newDragThreshold, DefaultValue, MaxValue);
        }
    }
}
