/// <summary>
/// Playing animations and changing skins of Spine characters.
/// </summary>
public static class SkeletonAnimationExtension
{
    /// <summary>
    /// Plays animation inName on the character at speed inTimeScale, looping when inLoop.
    /// </summary>
    public static void PlayAnim(this SkeletonAnimation inSkeleton, string inName, float inTimeScale, bool inLoop)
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
}
