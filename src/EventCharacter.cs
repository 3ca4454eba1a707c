using UnityEngine;

/// <summary>
/// The player's character on an event map (the object named "EventCharacter"). The event map
/// code places it; it keeps what the map code sets on it: the target it follows, its x distance
/// from that target, and its unflipped scale. Each frame it walks (at Speed) to its place beside
/// the target, facing the way it goes, with the walk animation while it moves.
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

    /// <summary>Units walked per second.</summary>
    public float Speed = 8f;

    /// <summary>True while the character walks to its place.</summary>
    public bool IsWalking { get; private set; }

    void Update()
    {
        if (_Target == null)
        {
            return;
        }

        Vector3 pos = transform.position;
        float goal = _Target.position.x + FollowOffsetX;
        bool walking = Mathf.Abs(goal - pos.x) > 0.01f;
        if (walking)
        {
            // Faces the way it walks (a positive x scale faces right, as EventObj turns it).
            float sign = goal > pos.x ? 1f : -1f;
            transform.localScale = new Vector3(Mathf.Abs(_tranScale.x) * sign, _tranScale.y, _tranScale.z);
            float step = Speed * Time.deltaTime;
            pos.x = Mathf.Abs(goal - pos.x) <= step ? goal : pos.x + sign * step;
            transform.position = pos;
        }

        if (walking != IsWalking)
        {
            IsWalking = walking;
            SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
            if (anim != null)
            {
                anim.PlayAnim(ManagerInfo.Animation(walking ? E_Anim.Walk : E_Anim.Idle), 1f, true);
            }
        }
    }
}
