/*
 * Fires OnHoldEvent once when a pointer is pressed on this object and kept down for TimeThreshold
 * seconds without leaving it. Pointer-down starts a timer that Update advances each frame.
 * Pointer-up or pointer-exit stops the timer and resets it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HoldEventDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{

    public UnityEvent OnHoldEvent;
    public float TimeThreshold = 0.5f;
    private bool bHolding = false;
    private float mHoldTime = 0;

    void Update()
    {
        if (bHolding)
        {
            mHoldTime += Time.deltaTime;
            if (mHoldTime >= TimeThreshold)
            {
                // The flag is cleared before notifying, so one press fires the event once, even if
                // the pointer stays down.
                bHolding = false;
                NotifyEvent();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        bHolding = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        bHolding = false;
        mHoldTime = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        bHolding = false;
        mHoldTime = 0;
    }

    void NotifyEvent()
    {        
        if (OnHoldEvent != null)
        {
            OnHoldEvent.Invoke();
        }
    }
}
