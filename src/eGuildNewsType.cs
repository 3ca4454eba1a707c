/// <summary>
/// Kind of a guild news line; the number is the server's "type".
/// </summary>
public enum eGuildNewsType
{
    Create = 1,
    Promote = 2,
    Demote = 3,
    ProductLevelUp = 4,
}
