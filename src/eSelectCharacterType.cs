/// <summary>
/// Which characters the select panel lists.
/// </summary>
public enum eSelectCharacterType
{
    All = 0,
    Gacha = 1,
    Lottery = 2,
}
