namespace ZalviMex
{
    /// <summary>
    /// What a toy in the running mini-game is: a pickup (Goal), a hazard (BadStuff), or nothing
    /// to count (None, the save-dog barriers).
    /// </summary>
    public enum eParkourToyType
    {
        None = 0,
        Goal = 1,
        BadStuff = 2,
    }
}
