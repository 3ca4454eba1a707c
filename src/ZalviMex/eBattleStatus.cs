namespace ZalviMex
{
    /// <summary>The CTB system's state: waiting between waves, or running the turns of a wave.</summary>
    public enum eBattleStatus
    {
        WAITING = 0,
        STARTROUND = 1,
    }
}
