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
    Debuff = 6,
    Dig = 8,
    Hit = 9,
    Idle = 11,
    Jump = 12,
    Run = 14,
    Sit = 15,
    Skill_01 = 17,
    Skill_02 = 18,
    Walk = 22,
    Weak = 23,
    Win = 24,
    Catch = 25,
    Fear = 28,
    Happy = 29,
    Sad = 30,
}
