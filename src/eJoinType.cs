/// <summary>
/// Rarity a character joins with.
/// </summary>
public enum eJoinType
{
    Bronze = 0,
    Silver = 1,
    Gold = 2,
}
