/// <summary>
/// Body size of a character.
/// </summary>
public enum eCharacterSize
{
    Normal = 0,
}
