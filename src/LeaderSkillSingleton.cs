using System;
using UnityEngine;

/// <summary>
/// The leader skills of the battle in progress: the player's team leader's (Init) and the enemy
/// wave's boss's (InitEnemy, replaced each wave after RemoveEnemyLeader). OnSkill counts a leader
/// skill that worked (e.g. BINGO: a used item is not spent); ShowLeaderHint tells the screens which
/// leader skills are on when a wave's fight starts.
/// </summary>
public class LeaderSkillSingleton : Singleton<LeaderSkillSingleton>
{
    public LeaderSkillData PlayerLeader { get; private set; }
    public LeaderSkillData EnemyLeader { get; private set; }

    /// <summary>A leader skill worked: its data, and where (e.g. the item slot).</summary>
    public event Action<LeaderSkillData, Transform> OnLeaderSkill;
    /// <summary>A leader skill is on this wave: its data, and whether it is the player's.</summary>
    public event Action<LeaderSkillData, bool> OnLeaderHint;

    protected LeaderSkillSingleton()
    {
    }

    public void Init(LeaderSkillData inPlayer)
    {
        PlayerLeader = inPlayer;
        if (PlayerLeader != null)
            PlayerLeader.Counter = 0;
    }

    public void InitEnemy(LeaderSkillData inEnemy)
    {
        EnemyLeader = inEnemy;
    }

    public void RemoveEnemyLeader()
    {
        EnemyLeader = null;
    }

    /// <summary>Whether the player's leader has the leader skill inType.</summary>
    public bool HasPlayerSkill(eLeaderSkill inType)
    {
        return PlayerLeader != null && inType != eLeaderSkill.None && PlayerLeader.eType == inType;
    }

    /// <summary>The player's leader skill inType worked at inWhere: it is counted and shown.</summary>
    public void OnSkill(eLeaderSkill inType, Transform inWhere)
    {
        if (!HasPlayerSkill(inType))
            return;
        ++PlayerLeader.Counter;
        if (OnLeaderSkill != null)
            OnLeaderSkill(PlayerLeader, inWhere);
    }

    public void ShowLeaderHint()
    {
        if (OnLeaderHint == null)
            return;
        if (PlayerLeader != null && PlayerLeader.eType != eLeaderSkill.None)
            OnLeaderHint(PlayerLeader, true);
        if (EnemyLeader != null && EnemyLeader.eType != eLeaderSkill.None)
            OnLeaderHint(EnemyLeader, false);
    }
}
