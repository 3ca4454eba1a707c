/*
 * Child icon that wraps one picture entry held in the base Data. Its code and event id are read
 * from that entry, Refresh loads its sprite, and Focus shows or hides the focus marker.
 */
using UGui;
using UnityEngine.UI;
using UnityEngine;

namespace UGui
{
	public class PlayerPictureIcon : BaseChildComponent
	{
		public Image ImageIcon;

		public GameObject FocusObject;

		private unitPlayerPicture PpData{ get { return (unitPlayerPicture)Data; } }

		public int IconCode{ get { return PpData.ID; } }

		public int EventId{ get { return PpData.EventId; } }

		public bool Focus
		{
			get
			{
				return UIHelper.GetActive(FocusObject);
			}
			set
			{
				UIHelper.SetActive(FocusObject, value);
			}
		}

		public override void OnRefresh()
		{
			ManagerBundle.GameBundle.GetSpriteAsync(PpData.Icon, E_BundleKind.Icon_Characters, ImageIcon);
		}

		public void Refresh(unitPlayerPicture inData)
		{
			Data = inData;
			OnRefresh();
		}
	}
}
