using System;

/// <summary>
/// One wave of enemies in a battle level (unitBattleInfo.Waves).
/// </summary>
[Serializable]
public class unitWave
{
}
