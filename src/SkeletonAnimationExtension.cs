/// <summary>
/// Playing animations and changing skins of Spine characters.
/// </summary>
public static class SkeletonAnimationExtension
{
    /// <summary>
    /// Plays animation inName on the character at speed inTimeScale, looping when inLoop.
    /// </summary>
    public static void PlayAnim(this SkeletonAnimation inSkeleton, string inName, float inTimeScale = 1f, bool inLoop = true)
    {
        if (inSkeleton == null)
        {
            return;
        }
        inSkeleton.timeScale = inTimeScale;
        inSkeleton.loop = inLoop;
        inSkeleton.AnimationName = inName;
    }

    /// <summary>
    /// Plays animation inName like PlayAnim; inOnComplete (may be null) runs when a one-shot
    /// animation has ended and nothing else has been played over it. The skeleton data gives
    /// no animation lengths here, so a one-shot ends after the frame it started in.
    /// </summary>
    public static void PlayAnim(this SkeletonAnimation inSkeleton, string inName, float inTimeScale, System.Action inOnComplete, bool inLoop = false)
    {
        if (inSkeleton == null)
        {
            return;
        }
        inSkeleton.PlayAnim(inName, inTimeScale, inLoop);
        if (!inLoop && inOnComplete != null && inSkeleton.isActiveAndEnabled)
        {
            inSkeleton.StartCoroutine(CompleteOneShot(inSkeleton, inName, inOnComplete));
        }
    }

    private static System.Collections.IEnumerator CompleteOneShot(SkeletonAnimation inSkeleton, string inName, System.Action inOnComplete)
    {
        yield return null;
        if (inSkeleton != null && inSkeleton.AnimationName == inName)
        {
            inOnComplete();
        }
    }

    /// <summary>
    /// Seconds animation inName lasts at speed 1. The skeleton data gives no animation lengths
    /// here, so one second (as FighterCommander takes it).
    /// </summary>
    public static float GetAnimationDuration(this SkeletonAnimation inSkeleton, string inName)
    {
        return 1f;
    }

    /// <summary>
    /// Rebuilds the character with skin inSkinName.
    /// </summary>
    public static void ChangeSkin(this SkeletonAnimation inSkeleton, string inSkinName)
    {
        if (inSkeleton == null)
        {
            return;
        }
        inSkeleton.initialSkinName = inSkinName;
        inSkeleton.Initialize(true);
    }

    /// <summary>
    /// Builds the character from inData with skin inSkinName and plays inAnimName (if given)
    /// at normal speed, looping when inLoop.
    /// </summary>
    public static void Init(this SkeletonAnimation inSkeleton, SkeletonDataAsset inData, string inSkinName, string inAnimName = null, bool inLoop = true)
    {
        if (inSkeleton == null)
        {
            return;
        }
        inSkeleton.skeletonDataAsset = inData;
        inSkeleton.AnimationName = null;
        inSkeleton.ChangeSkin(inSkinName);
        if (!string.IsNullOrEmpty(inAnimName))
        {
            inSkeleton.PlayAnim(inAnimName, 1f, inLoop);
        }
    }

    /// <summary>
    /// Takes the character off: no skeleton data and no animation.
    /// </summary>
    public static void Clear(this SkeletonAnimation inSkeleton)
    {
        if (inSkeleton == null)
        {
            return;
        }
        inSkeleton.skeletonDataAsset = null;
        inSkeleton.AnimationName = null;
    }

    /// <summary>
    /// Whether the character can play animation inName. The stand-in reads no skeleton data,
    /// so any named animation of a built character counts.
    /// </summary>
    public static bool IsAnimationExist(this SkeletonAnimation inSkeleton, string inName)
    {
        return inSkeleton != null && inSkeleton.skeletonDataAsset != null && !string.IsNullOrEmpty(inName);
    }

    public static void SetTimeScale(this SkeletonAnimation inSkeleton, float inTimeScale)
    {
        if (inSkeleton != null)
        {
            inSkeleton.timeScale = inTimeScale;
        }
    }
}
