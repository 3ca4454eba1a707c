using Obrivel;

namespace UGui
{
    /// <summary>
    /// Plays the UI sound effects.
    /// </summary>
    public static class UIAudioHelper
    {
        private const string AudioPrefix = "SFX_UI_";

        /// <summary>
        /// Plays the sound of inType after inDelay seconds at pitch inPitch. UI sounds come from
        /// the pool, which also skips a sound asked for again too soon.
        /// </summary>
        public static void Play(eAudioType inType, float inDelay = 0f, float inPitch = 1f)
        {
            Singleton<AudioSingleton>.Instance.PlayPool(AudioPrefix + inType, inDelay, inPitch);
        }
    }
}
