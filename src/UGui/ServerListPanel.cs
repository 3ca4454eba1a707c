/*
 * Lets the user pick a server from a list and returns the choice through a callback. Refresh fills
 * one ServerStatusUI per entry and preselects the icon whose Order matches inSelect, or else the
 * first one. SelectIcon stores mFocus and toggles the focus marker of each icon. Confirm passes
 * the focused status to the callback when both exist, then closes the panel.
 */
using UGui;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
	public class ServerListPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/ServerListPanel";

		public GameObject PanelRoot;
		public GameObject DisplayRoot;
		public GameObject Container;
		public ServerStatusUI Icon;

		protected List<ServerStatusUI> Icons;

		private ServerStatusUI mFocus = null;
		private Action<ServerStatusInfo> mCallback = null;

		private void OnDestroy()
		{
			mFocus = null;
			mCallback = null;
			Icons = null;
		}

		public override void BeforeOpen()
		{
		}

		public void OnButtonCloseClicked()
		{
			ClosePanel();
		}

		public void Refresh(List<ServerStatusInfo> inList, ServerStatusInfo inSelect, Action<ServerStatusInfo> inCallback)
		{
			mCallback = inCallback;

			Icons = Container.GetComponentsInChildren<ServerStatusUI>(Icon, inList.Count);
			// Indexes inList by the icon count, so inList must hold at least as many entries as
			// Icons.
			for (int i = 0; i < Icons.Count; i++)
			{
				Icons[i].SetData(inList[i]);
			}

			ServerStatusUI toSelect = null;
			if (inSelect != null)
			{
				// Matched by Order rather than by reference, since inSelect may be a different
				// object.
				toSelect = Icons.Find(x => { return x.Status.Order == inSelect.Order; });
			}

			if (toSelect != null)
			{
				SelectIcon(toSelect);
			}
			else if (Icons.Count > 0)
			{
				SelectIcon(Icons[0]);
			}
		}

		public void OnServerSelected(ServerStatusUI inIcon)
		{
			// Reselecting the focused icon is ignored, with no sound.
			if (mFocus == inIcon) return;

			UIAudioHelper.Play(eAudioType.Select);
			SelectIcon(inIcon);
		}

		private void SelectIcon(ServerStatusUI inIcon)
		{
			mFocus = inIcon;

			for (int i = 0; i < Icons.Count; i++)
			{
				Icons[i].SetFocus = (mFocus == Icons[i]);
			}
		}

		public void OnButtonConfirmClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if (mCallback != null && mFocus != null)
				mCallback(mFocus.Status);
			ClosePanel();
		}
	}
}
