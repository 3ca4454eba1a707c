using System.Collections.Generic;
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;

namespace ZalviMex
{
	public class EventLockerUI : BaseEventListener
	{
		public string UniqueKey;

		public Image ImageLocker;
		public Button ButtonTarget;
		public GameObject FirstTimeEffect;

		public ImageMaterialSwapRecursive ControlBlackWhite;
		public List<DOTweenAnimation> ControlDoTweens;
		public List<GameObject> ControlObjects;


		public string FirstTimeKey {
			get { return "EventLock_" + UniqueKey + "_FirstTime"; }
		}
		public bool FirstTime {
			get { return PlayerPrefs.GetInt(FirstTimeKey, 0) == 0; }
			set { PlayerPrefs.SetInt(FirstTimeKey, value ? 0 : 1); }
		}

		protected override void OnAwake()
		{
			EventId = EventLockerTableData.GetEventId(UniqueKey);

			if (!enabled)
				return;

			Locked = EventId > 0;

			if (ButtonTarget != null)
			{
				ButtonTarget.onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
				ButtonTarget.onClick.RemoveAllListeners();
				ButtonTarget.onClick.AddListener(OnClicked);
			}
		}

		protected override void OnStart()
		{
			
		}

		public override void EventRefresh(bool inEventFinished)
		{
			UIHelper.SetActive(ImageLocker, !inEventFinished);
			UIHelper.SetActive(FirstTimeEffect, FirstTime && !Locked);

			RefreshControl(inEventFinished);
		}

		void RefreshControl(bool inUnlocked)
		{
			if (ControlBlackWhite != null)
			{
				ControlBlackWhite.Active = !inUnlocked;
			}
			if (ControlDoTweens != null)
			{
				foreach (DOTweenAnimation dTween in ControlDoTweens)
				{
					if (inUnlocked)
						dTween.DOPlay();
					else 
						dTween.DOPause();
				}
			}
			if (ControlObjects != null)
			{
				foreach (GameObject target in ControlObjects)
				{
					UIHelper.SetActive(target, inUnlocked);
				}
			}

		}

		public void OnClicked()
		{
			if (Locked)
			{
				ShowLockMessage();
				return;
			}

			FirstTimeOff();

			if (ButtonTarget != null)
			{
				ButtonTarget.onClick.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
				ButtonTarget.onClick.RemoveAllListeners();
				ButtonTarget.onClick.Invoke();
			}
		}

		public void FirstTimeOff()
		{
			FirstTime = false;
			UIHelper.SetActive(FirstTimeEffect, false);
		}
	}
}
