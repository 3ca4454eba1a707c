using DG.Tweening;
using UnityEngine;

/// <summary>
/// Scrolls the event map's camera (the object it sits on) along x, between LeftLimit and
/// RightLimit. Controller is the one of the loaded event map. CanDrag says whether the player
/// may drag the map (off while a teleport runs).
/// </summary>
public class EventScrollController : MonoBehaviour
{
    public static EventScrollController Controller;

    public bool CanDrag = true;
    public float LeftLimit = -31f;
    public float RightLimit = 31f;

    /// <summary>Seconds a roll to a target takes.</summary>
    public float RollTime = 0.5f;

    void Awake()
    {
        Controller = this;
    }

    void OnDestroy()
    {
        if (Controller == this)
        {
            Controller = null;
        }
    }

    /// <summary>
    /// Rolls the camera to inTarget's x, kept inside the limits.
    /// </summary>
    public void RollToTarget(Vector3 inTarget)
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(inTarget.x, LeftLimit, RightLimit);
        transform.DOMove(pos, RollTime);
    }

    /// <summary>
    /// The player's drag: moves the camera by inDeltaX along x, kept inside the limits; nothing
    /// while dragging is off.
    /// </summary>
    public void OnDrag(float inDeltaX)
    {
        if (!CanDrag)
        {
            return;
        }
        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x + inDeltaX, LeftLimit, RightLimit);
        transform.position = pos;
    }
}
