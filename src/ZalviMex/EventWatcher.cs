using System;
using System.Collections.Generic;
using Util;

namespace ZalviMex
{
	public class EventWatcher : Framework
	{
		public const string EventRefreshEventFlags = "RefreshEventFlags";
		public const string EventLockBypassKey = "EventLockBypass";


		List<BaseEventListener> _listeners = new List<BaseEventListener>();
		public static int _eventLockBypass = -1;

		public static bool EventLockBypass {
			get
			{
				if (_eventLockBypass < 0)
				{
					_eventLockBypass = UnityEngine.PlayerPrefs.GetInt(EventLockBypassKey, 0);
				}
				return _eventLockBypass == 1;
			}
		}


		void Awake()
		{
			FrameworkManager.Instance.RegisterEvent(EventRefreshEventFlags, this, OnEventRefreshed);
		}

		void OnDestroy()
		{
			FrameworkManager.Instance.UnRegisterEvent(EventRefreshEventFlags, this);
		}

		void OnEventRefreshed(string inEvent, object data)
		{
			foreach (var listener in _listeners)
			{
				listener.OnEventRefreshed();
			}
		}

		public void Register(BaseEventListener inListener)
		{
			if (inListener == null)
				return;

			if (_listeners.Contains(inListener))
				return;

			_listeners.Add(inListener);
		}

		public void Unregister(BaseEventListener inListener)
		{
			if (inListener == null)
				return;

			_listeners.Remove(inListener);
		}

	}
}
