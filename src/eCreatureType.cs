/// <summary>
/// Species of a pet.
/// </summary>
public enum eCreatureType
{
    Undefine = 0,
    Cat = 1,
    Dog = 2,
}
