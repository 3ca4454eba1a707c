/// <summary>
/// Speed the talk text is typed at.
/// </summary>
public enum ePlayTextSpeed
{
    Normal = 0,
    Slow = 1,
    Fast = 2,
    SuperSlow = 3,
    SuperFast = 4,
    Slow2x = 5,
    Fast2x = 6,
}
