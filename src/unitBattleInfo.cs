using System;
using System.Collections.Generic;

/// <summary>
/// One difficulty level of a battle in the NewBattle table.
/// </summary>
[Serializable]
public class unitBattleInfo
{
    /// <summary>The level the battle is meant for; 0 means none is set and the enemies' level is used.</summary>
    public int AdviceLevel;

    public List<unitWave> Waves = new List<unitWave>();
}
