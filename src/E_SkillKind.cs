/// <summary>
/// Kind of a skill.
/// </summary>
public enum E_SkillKind
{
    None = 0,
    AddFunction = 1,
    Condition = 2,
    Promotion = 3,
    Reduction = 4,
    ShortCut = 5,
}
