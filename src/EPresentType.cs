/// <summary>
/// What a present to a friend is.
/// </summary>
public enum EPresentType
{
    Character = 0,
    Skin = 1,
}
