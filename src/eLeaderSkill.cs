/// <summary>
/// Leader skills; the number indexes the LeaderSkill table.
/// </summary>
public enum eLeaderSkill
{
    None = 0,
    BINGO = 1,
}
