using UnityEngine;

/// <summary>
/// Walks a pet of the base (PetInBase.Wander) around its area: it stays while stopped or dragged,
/// walks to a random place on request and can play a given animation.
/// </summary>
public class PetWanderScript : MonoBehaviour
{
    public float WanderRangeX_Min = -3f;
    public float WanderRangeX_Max = 4.5f;
    public float Speed = 1.5f;
    public float StopGap = 0.2f;

    /// <summary>True while the player drags the pet.</summary>
    public bool Draging;

    bool StopWander;
    bool IsMoving;
    Vector3 Target;

    SkeletonAnimation Skeleton { get { return GetComponent<SkeletonAnimation>(); } }

    public void SetStopWander(bool inStop)
    {
        StopWander = inStop;
        if (inStop)
            IsMoving = false;
    }

    public void MoveToRandomPosition()
    {
        Vector3 position = transform.localPosition;
        Target = new Vector3(Random.Range(WanderRangeX_Min, WanderRangeX_Max), position.y, position.z);
        IsMoving = true;
        PlaySpecifyAnimation(E_Anim.Walk, 1f);
    }

    /// <summary>Plays the animation at the speed given; walking and idling loop.</summary>
    public void PlaySpecifyAnimation(E_Anim inAnim, float inTimeScale)
    {
        SkeletonAnimation skeleton = Skeleton;
        if (skeleton == null)
            return;
        skeleton.PlayAnim(ManagerInfo.Animation(inAnim), inTimeScale, inAnim == E_Anim.Walk || inAnim == E_Anim.Idle);
    }

    void Update()
    {
        if (StopWander || Draging || !IsMoving)
            return;
        Vector3 position = transform.localPosition;
        if (Mathf.Abs(Target.x - position.x) < StopGap)
        {
            IsMoving = false;
            PlaySpecifyAnimation(E_Anim.Idle, 1f);
            return;
        }
        float step = Mathf.Sign(Target.x - position.x) * Speed * Time.deltaTime;
        transform.localPosition = new Vector3(position.x + step, position.y, position.z);
    }
}
