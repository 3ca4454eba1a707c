// Stand-in for NGUI's TweenScale (no animation): moves the local scale between from and to as UITweener says.
using UnityEngine;

public class TweenScale : UITweener
{
	// NGUI's start and end scales, with NGUI's defaults.
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}
