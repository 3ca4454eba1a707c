/// <summary>
/// Body type of a character.
/// </summary>
public enum E_Mold
{
    Impulse = 0,
}
