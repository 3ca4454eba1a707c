/// <summary>
/// Animation the caster plays for a skill.
/// </summary>
public enum E_SkillCharAnim
{
    Skill_01 = 0,
}
