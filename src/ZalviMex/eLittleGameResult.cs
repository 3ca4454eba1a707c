namespace ZalviMex
{
    /// <summary>
    /// Grade of a little-game play.
    /// </summary>
    public enum eLittleGameResult
    {
        None = 0,
        Bad = 1,
        Good = 2,
        Great = 3,
        Perfect = 4,
    }
}
