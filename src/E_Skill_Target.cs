/// <summary>
/// Side a skill targets.
/// </summary>
public enum E_Skill_Target
{
    OurSide = 0,
    OtherSide = 1,
}
