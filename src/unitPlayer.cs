using System;
using ZalviMex.NetworkData;

/// <summary>
/// The signed-in player's record: teams, the battle item slots and the mission clock.
/// </summary>
public class unitPlayer
{
    /// <summary>When the current daily missions end.</summary>
    public DateTime MissionClearTime;

    /// <summary>The player's battle teams.</summary>
    public TeamsData PlayerTeams = new TeamsData();

    public TeamsData PvpTeams = new TeamsData();

    /// <summary>Item ids put in the five battle item slots; an empty string is an empty slot.</summary>
    public string[] UsingItems = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
}
