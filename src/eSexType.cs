/// <summary>
/// Sex of a character.
/// </summary>
public enum eSexType
{
    UnDefine = 0,
}
