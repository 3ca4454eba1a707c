/// <summary>
/// Unit of a skill value: a plain amount or a percentage of the base.
/// </summary>
public enum E_Skill_Amount
{
    Unit = 0,
    Percent = 1,
}
