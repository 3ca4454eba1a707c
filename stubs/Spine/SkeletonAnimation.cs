// Stand-in for old spine-unity's SkeletonAnimation (global namespace, no rendering): holds its skeleton data asset and the current animation, skin, speed and loop settings.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	/// <summary>The skeleton, skins and animations this component shows.</summary>
	public SkeletonDataAsset skeletonDataAsset;
	/// <summary>Name of the animation playing on track 0 (null or empty when none).</summary>
	public string AnimationName;
	/// <summary>Skin set when the skeleton is built.</summary>
	public string initialSkinName;
	/// <summary>Playback speed (1 = normal).</summary>
	public float timeScale = 1f;
	/// <summary>Whether AnimationName loops.</summary>
	public bool loop;

	/// <summary>
	/// Rebuilds the skeleton (with initialSkinName) and replays AnimationName. The stand-in has no
	/// skeleton to build: the names and settings above are already all its state.
	/// </summary>
	public void Initialize(bool overwrite)
	{
	}
}
