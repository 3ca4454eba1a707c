// Stand-in for Unity's coroutine handles and yield instructions (resumed by the Engine frame loop on simulated time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal enum CoroutinePhase { Normal, Fixed, EndOfFrame }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int resumeFrame;
        internal float resumeTime;
        internal CoroutinePhase phase;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
