/*
 * Shows a sprite by index on an Image and list that are both set by hand. Indices at or beyond
 * Count are ignored rather than clamped.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

/// <summary>
/// Manual(不會Init，需要自行設置Sprites，MyImage)
/// </summary>
public class EnumIconManual : MonoBehaviour
{
    #region Data Member

    public Image MyImage;

    public List<Sprite> Sprites;

    #endregion

    #region Function

    public void SetImage(int inIndex)
    {
		if (Sprites == null || Sprites.Count == 0 || inIndex >= Sprites.Count)
			return;

        UGui.UIHelper.SetSprite(MyImage, Sprites[inIndex]);
    }

	/// <summary>
	/// True only when the index is below Count and that slot holds a non-null sprite.
	/// </summary>
	public bool IsIconExist(int inIndex)
	{
		if (Sprites == null || Sprites.Count == 0 || inIndex >= Sprites.Count)
			return false;

		return Sprites[inIndex] != null;
	}

    #endregion
}
