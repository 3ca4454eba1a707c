namespace ZalviMex
{
    /// <summary>
    /// Which team the team editor edits.
    /// </summary>
    public enum eEditorTeamMode
    {
        Normal = 0,
        PvP = 1,
    }
}
