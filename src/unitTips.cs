/*
 * Pairs a tip definition with its icon sprite. LoadIcon picks the icon bundle by the icon name's
 * first letter and loads the sprite asynchronously.
 */
using UnityEngine;

public class unitTips
{
	public baseTips Info;
	public Sprite IconSprite;

	public unitTips()
	{
	}

	public void LoadIcon()
	{
		if (string.IsNullOrEmpty(Info.TipIcon))
			return;

		switch(Info.TipIcon.Substring(0,1))
		{
		case "C":
			// The callback runs later, so IconSprite can still be null right after LoadIcon
			// returns; a null result keeps the old sprite.
			ManagerBundle.GameBundle.GetSpriteAsync(Info.TipIcon, E_BundleKind.Icon_Characters, (Sprite inSprite) =>
				{
					if (inSprite != null)
					{
						IconSprite = inSprite;
					}
				});
			break;
		case "W":
			ManagerBundle.GameBundle.GetSpriteAsync(Info.TipIcon, E_BundleKind.Icon_Equips, (Sprite inSprite) =>
				{
					if (inSprite != null)
					{
						IconSprite = inSprite;
					}
				});
			break;
		case "I":
			ManagerBundle.GameBundle.GetSpriteAsync(Info.TipIcon, E_BundleKind.Icon_Items, (Sprite inSprite) =>
				{
					if (inSprite != null)
					{
						IconSprite = inSprite;
					}
				});
			break;
		case "M":
			ManagerBundle.GameBundle.GetSpriteAsync(Info.TipIcon, E_BundleKind.Icon_Materials, (Sprite inSprite) =>
				{
					if (inSprite != null)
					{
						IconSprite = inSprite;
					}
				});
			break;
		}
	}
}
