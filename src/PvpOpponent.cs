using System;
using System.Collections.Generic;

/// <summary>
/// One opponent in the PvP list (opp_list of pvp/getinfo and pvp/rebattlelist).
/// </summary>
[Serializable]
public class PvpOpponent
{
    public string EnemyId;
    /// <summary>The opponent's team name.</summary>
    public string Name = string.Empty;
    public bool IsFriendshipGame;
    /// <summary>
    /// Set once the player has beaten this opponent.
    /// </summary>
    public bool Won;
    /// <summary>The opponent's PvP team as the fighters of one wave, and the index of its leader.</summary>
    public List<baseEnemy> Team = new List<baseEnemy>();
    public int Leader;
    /// <summary>The opponent's album bonds, which strengthen its fighters.</summary>
    public List<ZalviMex.AlbumBondingInfo> AlbumList = new List<ZalviMex.AlbumBondingInfo>();
}
