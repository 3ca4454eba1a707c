/// <summary>
/// State of a recruitment; the number is the server's "status".
/// </summary>
public enum eRecruitStatus
{
    None = 0,
    Searching = 1,
    Interview = 2,
}
