/// <summary>
/// Speed the talk text is typed at.
/// </summary>
public enum ePlayTextSpeed
{
    Normal = 0,
}
