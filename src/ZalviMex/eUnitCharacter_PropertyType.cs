namespace ZalviMex
{
    /// <summary>
    /// Character property shown in the info UI.
    /// </summary>
    public enum eUnitCharacter_PropertyType
    {
        None = 0,
    }
}
