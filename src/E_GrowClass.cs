/// <summary>
/// Growth class tables (the Classes data). ManagerData indexes the class list by this number, so
/// the table holds one entry per value in this order.
/// </summary>
public enum E_GrowClass
{
    Normal = 0,
    Soldier = 1,
    EquipNone = 2,
    SkillTrainingInfo = 3,
    Raid_0 = 4,
}
