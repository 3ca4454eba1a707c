/// <summary>
/// Unit of a skill cool-down.
/// </summary>
public enum E_Skill_CDAmount
{
    Round = 0,
}
