namespace ZalviMex
{
    /// <summary>
    /// Where a skill effect is spawned on its target.
    /// </summary>
    public enum eEffectSpawnPos
    {
        None = 0,
        Body = 1,
    }
}
