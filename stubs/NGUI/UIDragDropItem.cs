// Stand-in for NGUI's UIDragDropItem (no input system): the drag hooks that subclasses override, with NGUI's default move.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>The dragged item's transform.</summary>
	protected Transform mTrans
	{
		get { return transform; }
	}

	protected virtual void OnPress(bool isPressed)
	{
	}

	protected virtual void OnDragDropStart()
	{
	}

	/// <summary>By default the item follows the drag.</summary>
	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += (Vector3)delta;
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
	}
}
