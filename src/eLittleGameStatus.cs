/// <summary>
/// State of the little-game panel.
/// </summary>
public enum eLittleGameStatus
{
    WAITING = 0,
    PREPARE = 1,
    PLAYING = 2,
    ENDING = 3,
    RETURN = 4,
}
