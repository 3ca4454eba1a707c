/// <summary>
/// Spine animations. The number is the index in ManagerInfo.AnimName.
/// </summary>
public enum E_Anim
{
    Atk = 0,
    Atk2 = 1,
    Buff = 2,
    Charge = 3,
    Daze1 = 4,
    Daze2 = 5,
    Dig = 8,
    Idle = 11,
    Run = 14,
    Sit = 15,
    Skill_02 = 18,
    Walk = 22,
    Weak = 23,
    Win = 24,
    Catch = 25,
}
