// Stand-in for UnityEngine.Events: an event calls its persistent listeners (the ones a scene wires in the Inspector: a target
// object and a method name, copied by Instantiate; see UnityEditor.Events.UnityEventTools) whose state is not Off, then the
// listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    internal sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized] internal readonly List<Delegate> runtime = new List<Delegate>();

        /// <summary>Removes the listeners added at run time (persistent ones stay, as in Unity).</summary>
        public void RemoveAllListeners() { runtime.Clear(); }

        /// <summary>Turns a persistent listener on or off. Blank objects carry no persistent listeners, so an index that
        /// is not there is ignored.</summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < persistent.Count) persistent[index].callState = state;
        }

        // The persistent listeners that are on (a method of a live target, found by name as Unity does) and the runtime ones,
        // as a copy (a listener may change the lists).
        internal List<Delegate> Calls()
        {
            List<Delegate> calls = new List<Delegate>();
            foreach (PersistentCall p in persistent)
            {
                if (p.callState == UnityEventCallState.Off || p.target == null) continue;
                Object target = p.target;
                string method = p.methodName;
                calls.Add((UnityAction)(() => Messages.Send(target, method)));
            }
            calls.AddRange(runtime);
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { runtime.Add(call); }

        public void RemoveListener(UnityAction call) { runtime.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { runtime.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                if (call is UnityAction<T0> withArg) withArg(arg0);
                else ((UnityAction)call)();
            }
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>What the editor does when a scene wires a listener in the Inspector (the host's scene builders use it): the
    /// call must be a method of a UnityEngine.Object with no arguments.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            if (!(call.Target is UnityEngine.Object target)) throw new ArgumentException("A persistent listener's target must be a UnityEngine.Object.");
            unityEvent.persistent.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }
    }
}
