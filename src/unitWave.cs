using System;
using System.Collections.Generic;

/// <summary>
/// One wave of enemies in a battle level (unitBattleInfo.Waves).
/// </summary>
[Serializable]
public class unitWave
{
    public List<baseEnemy> Enemys = new List<baseEnemy>();

    /// <summary>The index in Enemys of the wave's boss; -1 when the wave has none.</summary>
    public int BossIdx = -1;
}
