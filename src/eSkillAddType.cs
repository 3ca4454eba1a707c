/// <summary>
/// How a skill effect is added to a target.
/// </summary>
public enum eSkillAddType
{
    Replace = 0,
}
