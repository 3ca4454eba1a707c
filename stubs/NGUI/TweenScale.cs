// Stand-in for NGUI's TweenScale (no animation): Play jumps the scale to the end of the chosen direction.
using UnityEngine;

public class TweenScale : MonoBehaviour
{
	// NGUI's serialized start and end scales, with NGUI's defaults.
	private Vector3 from = Vector3.one;
	private Vector3 to = Vector3.one;

	/// <summary>Forward ends at "to", backward at "from"; the stand-in applies the end at once.</summary>
	public void Play(bool forward)
	{
		transform.localScale = forward ? to : from;
	}
}
