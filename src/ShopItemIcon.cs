using UGui;
using Util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour; the empty Start and Update only make the engine call them every frame.
/// </summary>
public class ShopItemIcon : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
