/// <summary>
/// Kind of an album entry; the number is the server's "kind".
/// </summary>
public enum eAlbumType
{
    Combo = 1,
}
