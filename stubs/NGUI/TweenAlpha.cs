// Stand-in for NGUI's TweenAlpha (no animation): moves its alpha value between from and to as UITweener says.
using UnityEngine;

public class TweenAlpha : UITweener
{
	// NGUI's start and end alpha, with NGUI's defaults.
	public float from = 1f;
	public float to = 1f;

	/// <summary>The alpha the tween has reached (NGUI writes it to the widget it sits on; nothing is drawn here).</summary>
	public float value = 1f;

	protected override void Sample(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
