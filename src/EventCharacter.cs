using UnityEngine;

/// <summary>
/// The player's character on an event map (the object named "EventCharacter"). The event map
/// code places it; it keeps what the map code sets on it: the target it follows, its x distance
/// from that target, and its unflipped scale.
/// </summary>
public class EventCharacter : MonoBehaviour
{
    public Transform _Target;

    /// <summary>
    /// x distance from the target (character x minus target x).
    /// </summary>
    public float FollowOffsetX;

    /// <summary>
    /// The character's scale before any flip.
    /// </summary>
    public Vector3 _tranScale = Vector3.one;
}
