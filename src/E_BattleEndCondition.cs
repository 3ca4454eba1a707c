/// <summary>
/// The kind of a star condition of a battle (StarCondition.EndType). 0 is the star given for
/// clearing the battle; the first thirteen follow the order of ManagerInfo._battleEndCondition.
/// </summary>
public enum E_BattleEndCondition
{
    AllPassed_Star = 0,
    AllSurvive = 1,
    NonItem = 2,
    BattleWin = 3,
    SkillKnockDown = 4,
    SpecificCharacterOn = 5,
    SpecificCharacterWin = 6,
    SpecificSkillLaunched = 7,
    SpecificSkillToBoss = 8,
    SpecificItemUsed = 9,
    SpecificItemToBoss = 10,
    TeamMemberMore = 11,
    TeamMemberLess = 12,
    NoneAttackItem = 13,
    NoneHealItem = 14,
    NoneActiveSkill = 15,
    NoneHealSkill = 16,
    RoundCount = 17,
    UseItemCount = 18,
    UseActiveSkillCount = 19,
}
