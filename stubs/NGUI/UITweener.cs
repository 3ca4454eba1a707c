// Stand-in for NGUI's UITweener (no animation): a tween's state is the point it sits at, 0 (start, "from") to 1 (end, "to"); playing applies the end of the chosen direction at once.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	/// <summary>NGUI's length of the tween in seconds (the stand-in jumps to the end).</summary>
	public float duration = 1f;

	// 1 = forward (toward "to"), -1 = backward; NGUI keeps the last played direction.
	private int direction = 1;

	/// <summary>Plays toward "to" when forward, else toward "from", and ends there.</summary>
	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
		enabled = true;
		Sample(forward ? 1f : 0f);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Puts the tween at the start of its last direction (the "from" end when it plays forward).</summary>
	public void ResetToBeginning()
	{
		Sample(direction > 0 ? 0f : 1f);
	}

	/// <summary>
	/// Applies the point factor (0 = from, 1 = to) to the target. Not abstract as in NGUI, so that a
	/// blank prefab's UITweener field can hold one: a plain UITweener moves nothing.
	/// </summary>
	protected virtual void Sample(float factor)
	{
	}
}
