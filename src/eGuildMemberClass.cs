/// <summary>
/// Rank in a guild; the number is the server's member level ("member_lv", "new_lv").
/// </summary>
public enum eGuildMemberClass
{
    Member = 1,
    ViceLeader = 2,
    Leader = 3,
}
