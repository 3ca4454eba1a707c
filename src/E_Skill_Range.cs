/// <summary>
/// Range of a skill.
/// </summary>
public enum E_Skill_Range
{
    All = 0,
}
