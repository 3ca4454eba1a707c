using System;
using UnityEngine;

using Util;

using UGui;

//要在檢查上面吃到event有沒有過期，請有邏輯繼承這個class

namespace ZalviMex
{
	public abstract class BaseEventListener : MonoBehaviour
	{
		public int EventId = 0;

		public bool Locked { get; protected set; }
		
		void Awake()
		{
			OnAwake();
			DoRegist();
		}

		void OnDestroy()
		{
			DoUnRegist();
		}

		public void DoRegist()
		{
			if (EventId <= 0)
				return;

			EventWatcher ew = FrameworkManager.GetFramework<EventWatcher>();
			ew.Register(this);
		}

		public void DoUnRegist()
		{
			EventWatcher ew = FrameworkManager.GetFramework<EventWatcher>();
			ew.Unregister(this);
		}

		void Start()
		{
			OnStart();
			OnEventRefreshed();
		}

		public void OnEventRefreshed()
		{
			if (EventId <= 0)
				return;

			bool finished = EventWatcher.EventLockBypass || EventHelper.CheckEventHasDone(EventId);
			Locked = !finished;
			EventRefresh(finished);
		}

		#region Virtual methods
		protected virtual void OnAwake() { }
		protected virtual void OnStart() { }

		public virtual void EventRefresh(bool inEventFinished) { }


		#endregion

		#region Helper

		public void ShowLockMessage(Action inFinished = null)
		{
			baseEvent baseEvent = ManagerData.GameData.GetEvent(EventId);
			unitBattle battleData = ManagerData.GameData.GetNewBattleData(baseEvent.BattleID);
			string lockedMsg = string.Format(LocalizeManager.Instance.GetMessage("MessageBox_Need_Event"), battleData.Name);
			MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Notice, lockedMsg, (bool inResult) =>
			{
				if (inResult)
					EventHelper.GotoMainStoryMap();
				if (inFinished != null)
					inFinished();
			});
		}
		public void ShowLockHint()
		{
			baseEvent baseEvent = ManagerData.GameData.GetEvent(EventId);
			unitBattle battleData = ManagerData.GameData.GetNewBattleData(baseEvent.BattleID);
			string lockedMsg = string.Format(LocalizeManager.Instance.GetMessage("MessageBox_Need_Event_Hint"), battleData.Name);
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, lockedMsg, null);
		}
		#endregion
	}
}
