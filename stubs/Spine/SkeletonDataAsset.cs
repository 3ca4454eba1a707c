// Stand-in for spine-unity's SkeletonDataAsset (no skeleton data is read): the asset that a SkeletonAnimation shows, known by its name.
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
}
