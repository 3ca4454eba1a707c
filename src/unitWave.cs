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

    /// <summary>Whether the player's team runs forward to this wave (the first wave always does).</summary>
    public bool IsRun = true;

    /// <summary>A boss wave: its banner and boss music play before the fight.</summary>
    public bool IsTalk;

    /// <summary>The banner text of a boss wave.</summary>
    public string Text = string.Empty;

    /// <summary>The conversations before and after the wave's fight; 0 for none.</summary>
    public int PreChatID;
    public int AftChatID;

    public unitWave()
    {
    }

    /// <summary>A copy for one battle (the level's wave stays as it is).</summary>
    public unitWave(unitWave inOther)
    {
        Enemys = new List<baseEnemy>(inOther.Enemys);
        BossIdx = inOther.BossIdx;
        IsRun = inOther.IsRun;
        IsTalk = inOther.IsTalk;
        Text = inOther.Text;
        PreChatID = inOther.PreChatID;
        AftChatID = inOther.AftChatID;
    }
}
