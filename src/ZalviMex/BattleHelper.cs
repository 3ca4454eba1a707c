namespace ZalviMex
{
    /// <summary>
    /// Battle rules shared by the battle scene and its effects.
    /// </summary>
    public static class BattleHelper
    {
        /// <summary>How much faster the battle runs while speed-up is on.</summary>
        public const float SpeedUpRate = 2f;

        /// <summary>Whether the player turned the battle speed-up on.</summary>
        public static bool IsSpeedUp;

        /// <summary>
        /// The battle speed factor; durations are divided by it (1.5 s at speed 2 takes 0.75 s).
        /// </summary>
        public static float GetNowSpeed
        {
            get { return IsSpeedUp ? SpeedUpRate : 1f; }
        }
    }
}
