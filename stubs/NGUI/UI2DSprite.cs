// Stand-in for NGUI's UI2DSprite (no rendering): holds the sprite it would draw.
using UnityEngine;

public class UI2DSprite : MonoBehaviour
{
	public Sprite sprite2D;
}
