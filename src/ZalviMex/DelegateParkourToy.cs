namespace ZalviMex
{
    /// <summary>
    /// Told by ParkourUnit when its trigger touches a toy of the running mini-game.
    /// </summary>
    public delegate void DelegateParkourToy(ParkourToy inToy);
}
