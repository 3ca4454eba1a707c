using UnityEngine;

namespace UGui
{
    /// <summary>
    /// An event object off the screen, for the event panel's hints: which side it is on, how far
    /// and what kind of hint it shows.
    /// </summary>
    public class EventHintData
    {
        /// <summary>
        /// Hint kind of the event object (EventObj.GetHintKind).
        /// </summary>
        public int hintkind;

        /// <summary>
        /// Horizontal distance from the camera; the hints are sorted by it.
        /// </summary>
        public float fdist;

        /// <summary>
        /// True when the object is to the right of the screen.
        /// </summary>
        public bool bRight;

        /// <summary>
        /// World position of the event object.
        /// </summary>
        public Vector3 EventObjTrans;
    }
}
