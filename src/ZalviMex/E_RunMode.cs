namespace ZalviMex
{
    /// <summary>Which way a team runs between waves: forward to the battle points, or back to the spawn points.</summary>
    public enum E_RunMode
    {
        Attack = 0,
        Retreat = 1,
    }
}
