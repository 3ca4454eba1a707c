using System;
using DG.Tweening;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Effect that flies from where something was gained to this UI element (a counter of the
    /// HUD or the dock), then reports its arrival so the counter can update.
    /// </summary>
    public class FocusEffectUI : MonoBehaviour
    {
        /// <summary>
        /// The object that flies; hidden while no flight is running.
        /// </summary>
        public Transform EffectObject;

        /// <summary>
        /// Seconds of the flight.
        /// </summary>
        public float Duration = 0.5f;

        /// <summary>
        /// Flies the effect from world position inFrom to this element; inOnArrived (may be
        /// null) runs when it arrives.
        /// </summary>
        public void Play(Vector3 inFrom, Action inOnArrived = null)
        {
            if (EffectObject == null)
            {
                if (inOnArrived != null)
                {
                    inOnArrived();
                }
                return;
            }

            DOTween.Kill(EffectObject);
            EffectObject.gameObject.SetActive(true);
            EffectObject.position = inFrom;
            EffectObject.DOMove(transform.position, Duration).OnComplete(() =>
            {
                EffectObject.gameObject.SetActive(false);
                if (inOnArrived != null)
                {
                    inOnArrived();
                }
            });
        }
    }
}
