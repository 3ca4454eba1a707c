using System;

/// <summary>
/// One opponent in the PvP list (opp_list of pvp/getinfo and pvp/rebattlelist).
/// </summary>
[Serializable]
public class PvpOpponent
{
    public string EnemyId;
    public bool IsFriendshipGame;
    /// <summary>
    /// Set once the player has beaten this opponent.
    /// </summary>
    public bool Won;
}
