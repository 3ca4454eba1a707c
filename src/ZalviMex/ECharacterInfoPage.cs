namespace ZalviMex
{
    /// <summary>
    /// Pages of the character info panel; the number is the index of its page button.
    /// </summary>
    public enum ECharacterInfoPage
    {
        Character = 0,
        Cosplay = 1,
        Fragment = 2,
        TeamUp = 3,
    }
}
