using System;
using System.Collections.Generic;

/// <summary>
/// One row of the NewBattle table: a battle with one level per eBattleDifficulty.
/// </summary>
[Serializable]
public class unitBattle
{
    public int Id;
    public string Name = string.Empty;
    /// <summary>Indexed by (int)eBattleDifficulty.</summary>
    public List<unitBattleInfo> LevelInfo = new List<unitBattleInfo>();
}
