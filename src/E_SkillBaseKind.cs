/// <summary>
/// Base kind of a skill.
/// </summary>
public enum E_SkillBaseKind
{
    Attack = 0,
}
