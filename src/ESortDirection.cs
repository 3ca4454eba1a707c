/// <summary>
/// Sort direction, saved as a number in PlayerPrefs ("&lt;sort type&gt;_Dir", 0 when unset).
/// </summary>
public enum ESortDirection
{
    Asc = 0,
    Desc = 1,
}
