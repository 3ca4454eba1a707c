/*
 * Shows only the icon at the index equal to the feature's integer value; null entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeatureIcon : MonoBehaviour
{
	public List<UnityEngine.UI.Image> Icons;

	public void Refresh(E_Feature inFeature)
	{
		int num = (int)inFeature;
		int i = 0;
		for (int count = Icons.Count; i < count; i++)
		{
			if (!(Icons[i] == null))
			{
				Icons[i].gameObject.SetActive(i == num);
			}
		}
	}
}
