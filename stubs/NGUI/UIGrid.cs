// Stand-in for NGUI's UIGrid (no rendering): lays its children out in a row of fixed cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	// NGUI's default cell size; the stand-in arranges horizontally in one line.
	private float cellWidth = 200f;

	/// <summary>The grid's children in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			list.Add(transform.GetChild(i));
		return list;
	}

	/// <summary>Places each child in its cell, left to right from the grid's origin.</summary>
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		for (int i = 0; i < children.Count; i++)
			children[i].localPosition = new Vector3(cellWidth * i, 0f, children[i].localPosition.z);
	}
}
