/// <summary>
/// Pages of the album character page.
/// </summary>
public enum eAlbumCharacterPage
{
    Pet = 0,
    Enemy = 1,
}
