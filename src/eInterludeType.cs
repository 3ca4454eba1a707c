/// <summary>
/// Transition before a talk.
/// </summary>
public enum eInterludeType
{
    None = 0,
}
