/*
 * A scrolling barrier toy for the rescue mini-game that swaps its icon by index and switches its
 * 2D collider on or off.
 */
using UnityEngine;
using UGui;

namespace ZalviMex
{
public class ParkourBarrier : ParkourToy {

	public EnumIcon BarrierIcon;
	public Collider2D MyCollider;

	public override eParkourToyType GetToyType ()
	{
		return eParkourToyType.None; // For savedog mini-game.
	}

	public void SetIcon(int inIdx)
	{
		UIHelper.SetEnum(BarrierIcon, inIdx);
	}

	public void EnableCollider(bool bEnable)
	{
		if(MyCollider != null)
		{
			MyCollider.enabled = bEnable;
		}
	}
}
}
