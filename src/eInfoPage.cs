/// <summary>
/// Pages of the guild info page.
/// </summary>
public enum eInfoPage
{
    Announce = 0,
    News = 1,
}
