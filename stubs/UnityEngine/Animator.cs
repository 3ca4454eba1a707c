// Stand-in for Unity's Animator: no controller or clips are loaded; a state started by Play runs for StateLength seconds of
// scaled time (normalizedTime 0 to 1 and on, as a non-looping state) and there are no transitions.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Length in seconds of every state (there are no clips to say otherwise).</summary>
        public static float StateLength = 1f / 3f;

        float stateStart = Time.time;

        public void Play(string stateName) { stateStart = Time.time; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = StateLength > 0f ? (Time.time - stateStart) / StateLength : 1f };
        }

        public bool IsInTransition(int layerIndex) { return false; }
    }
}
