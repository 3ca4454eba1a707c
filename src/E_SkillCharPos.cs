/// <summary>
/// Where the caster stands for a skill.
/// </summary>
public enum E_SkillCharPos
{
    TargetPos = 0,
}
