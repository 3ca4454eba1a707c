namespace ZalviMex.NetworkData
{
    /// <summary>
    /// How the saved account signs in (AccountData.AccountTypeIdx); None when there is no account.
    /// </summary>
    public enum eAccountType
    {
        None = 0,
        FastPlay = 1,
        Facebook = 2,
        Zalvalia = 3,
    }
}
