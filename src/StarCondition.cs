using System;

/// <summary>
/// One star condition of a battle level (unitBattleInfo.Stars): the kind of condition and its
/// value (a character, skill or item id, or a count limit, as the kind needs).
/// </summary>
[Serializable]
public class StarCondition
{
    public E_BattleEndCondition EndType = E_BattleEndCondition.AllPassed_Star;
    public int ConditionValue;
}
