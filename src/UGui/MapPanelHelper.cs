/*
 * Opens the map screen: it plays a full-screen transition with a random pattern, and in the
 * transition's completion callback it shows MapPanel and refreshes it.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace UGui
{
	public class MapPanelHelper : MonoBehaviour
	{
		private const float m_FadeTime = 0.3f;
		
		public static void ShowMapPanel()
		{
			// The int overload of Random.Range excludes its maximum, so the pattern is one of the
			// values 1 to 5.
			var pattern = (FullScreenPanel.eFullScreenPattern)UnityEngine.Random.Range(1, 6);
			var panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
		
			if (panel != null)
				panel.PlayTransition(m_FadeTime, pattern, () =>
				{
					MapPanel MapPanel = CanvasControl.Instance.ShowPanel<MapPanel>("UGuiPrefabs/MapPanel");
					if (MapPanel != null)
						MapPanel.Refresh();
				});	
		}
	}
}
