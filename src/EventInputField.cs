using System;
using UnityEngine;

/// <summary>
/// The touch area (NGUI, with a collider) over an event object on the map: a tap runs the
/// event's action.
/// </summary>
public class EventInputField : MonoBehaviour
{
    /// <summary>
    /// Draw and touch order among the fields; a higher one is above.
    /// </summary>
    public int Depth;

    private Action _action;

    public void Init(Action inAction, Vector2 inScale)
    {
        _action = inAction;
        transform.localScale = new Vector3(inScale.x, inScale.y, 1f);
    }

    public void AddDepth(int inAdd)
    {
        Depth += inAdd;
    }

    /// <summary>
    /// NGUI's click message.
    /// </summary>
    void OnClick()
    {
        if (_action != null)
        {
            _action();
        }
    }
}
