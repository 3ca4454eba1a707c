// Stand-in for NGUI's TweenRotation (no animation): turns the local rotation between the euler angles from and to as UITweener says.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
