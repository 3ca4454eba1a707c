using System;
using System.Collections.Generic;

/// <summary>
/// The waves of the battle being fought and which of them is on (GameBattleMode.BattleInfo):
/// WaveList holds a copy of each wave of the level, CurWave counts from 0, and the battle is won
/// when CurWave reaches TotalWave.
/// </summary>
[Serializable]
public class BattleInfo
{
    public int CurWave;

    public int TotalWave;

    public List<unitWave> WaveList = new List<unitWave>();
}
