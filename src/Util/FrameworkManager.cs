using System.Collections.Generic;
using UnityEngine;

namespace Util
{
    //
    // FrameworkManager
    //
    // FrameworkManager.Instance.SendMessage
    //

    public class FrameworkManager : MonoBehaviour
    {
        // Events are written as ( senderEvent, data )
        public delegate void EventCallback(string inEvent, object data);

        /// <summary>
        /// A queued event holds the callback dictionary itself, so registrations changed before
        /// delivery still take effect.
        /// </summary>
        private class Message
        {
            public Message(string gameEvent, Dictionary<MonoBehaviour, EventCallback> callbacks, object data)
            {
                ReceivedEvent = gameEvent;
                Callbacks = callbacks;
                Data = data;
            }

            public string ReceivedEvent { get; private set; }

            public Dictionary<MonoBehaviour, EventCallback> Callbacks { get; private set; }

            public object Data { get; private set; }
        }

        private static FrameworkManager _instance;

        static public FrameworkManager Instance
        {
            get
            {
                // After quit no instance is created and null is returned, avoiding objects spawned
                // during shutdown.
                if (_instance == null && !IsQuit)
                {
                    var frameworkManager = new GameObject("FrameworkManager");
                    _instance = frameworkManager.AddComponent<FrameworkManager>();
                }
                return _instance;
            }
        }

        public static void Destroy()
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }

        public static bool IsQuit { get; set; }

        private readonly List<Framework> _frameworks = new List<Framework>();
        private readonly Dictionary<string, Dictionary<MonoBehaviour, EventCallback>> _eventCallbacks = new Dictionary<string, Dictionary<MonoBehaviour, EventCallback>>();

        private readonly Queue<Message> _messageQueue = new Queue<Message>();

        private void Awake()
        {
            // A second copy destroys itself so only one hub survives scene loads.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);

            // set random seed
            Random.seed = Random.Range(0, int.MaxValue);
        }

        private void OnApplicationQuit()
        {
            IsQuit = true;
        }

        
        static public T GetFramework<T>() where T : Framework
        {
            // Matches the exact type only, so subclasses of T are not found.
            foreach (Framework framework in Instance._frameworks)
                if (framework.GetType() == typeof (T))
                    return framework as T;
            Debug.Log("Framework not found: " + typeof (T) + ",will be generated automatically.");
            return Instance.AddFramework<T>();
        }

        
        public T AddFramework<T>() where T : Framework
        {
            var framework = _frameworks.Find(x => x.GetType() == typeof (T));
            if (framework != null)
            {
                Debug.LogWarning("Framework has already been added: " + typeof (T));
                return framework as T;
            }

            // Each framework lives on its own child object, so it is destroyed together with the
            // hub.
            var frameworkObject = new GameObject(typeof(T).Name);
            frameworkObject.transform.SetParent(transform, false);

            framework = frameworkObject.AddComponent<T>();
            _frameworks.Add(framework);
            frameworkObject.name = _frameworks[_frameworks.Count - 1].GetType().ToString();
            return framework as T;
        }

        
        public void RegisterEvent(string gameEvent, MonoBehaviour receiver, EventCallback callback)
        {
            Dictionary<MonoBehaviour, EventCallback> callbacks;
            if (_eventCallbacks.TryGetValue(gameEvent, out callbacks))
            {
                if (callbacks.ContainsKey(receiver))
                {
                    Debug.LogWarning("Callback registration duplicated (" + receiver.name + ":" + gameEvent + ")");
                }

                // A repeat registration replaces the old callback; one receiver holds at most one
                // callback per event.
                callbacks[receiver] = callback;
            }
            else
            {
                callbacks = new Dictionary<MonoBehaviour, EventCallback> {{receiver, callback}};
                _eventCallbacks[gameEvent] = callbacks;
            }
        }

        
        public void UnRegisterEvent(string gameEvent, MonoBehaviour receiver)
        {
            if (_eventCallbacks.ContainsKey(gameEvent))
                _eventCallbacks[gameEvent].Remove(receiver);
        }

        
        public void SendMessage(string gameEvent)
        {
            SendMessage(gameEvent, null);
        }

        
        public void SendMessage(string gameEvent, object data)
        {
            Debug.Log("SendMessage:[" + gameEvent + "],[" + (data == null ? "null" : data.ToString()) + "]");

            Dictionary<MonoBehaviour, EventCallback> callbacks;
            // Events with no registered receivers are dropped, not queued for later listeners.
            if (!_eventCallbacks.TryGetValue(gameEvent, out callbacks))
            {
                return;
            }

            var message = new Message(gameEvent, callbacks, data);
            _messageQueue.Enqueue(message);
        }

        
        //立即處理 not wait
        public void SendMessageImmediately(string gameEvent)
        {
            SendMessageImmediately(gameEvent, null);
        }

        //立即處理 not wait
        public void SendMessageImmediately(string gameEvent, object data)
        {
            Dictionary<MonoBehaviour, EventCallback> callbacks;
            if (!_eventCallbacks.TryGetValue(gameEvent, out callbacks))
            {
                return;
            }

            // Delivery is synchronous; registering or removing on this event inside a callback
            // would change the dictionary mid-loop and throw.
            foreach (var callback in callbacks)
            {
                // Destroyed Unity objects compare equal to null, so dead receivers are logged and
                // skipped.
                if (callback.Key == null)
                {
                    Debug.LogError(string.Format("Send event failed {0}: event receiver may have already been destroyed.", gameEvent));
                    continue;
                }
                callback.Value(gameEvent, data);
            }
        }

        private void LateUpdate()
        {
            // Queued messages are delivered once per frame after all Update calls.
            ProcessMessageQueue();
        }

        private void ProcessMessageQueue()
        {
            // Messages sent from inside a callback are queued too and delivered in this same pass.
            while (_messageQueue.Count > 0)
            {
                var message = _messageQueue.Dequeue();
                foreach (var callback in new List<KeyValuePair<MonoBehaviour, EventCallback>>(message.Callbacks))
                {
                    if (callback.Key == null)
                    {
                        Debug.LogError(string.Format("Send event failed {0}: event receiver may have already been destroyed.", message.ReceivedEvent));
                        continue;
                    }

                    callback.Value(message.ReceivedEvent, message.Data);
                }
            }
        }
    }
}
