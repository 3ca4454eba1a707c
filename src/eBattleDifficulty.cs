/// <summary>
/// Battle difficulty; the number indexes unitBattle.LevelInfo.
/// </summary>
public enum eBattleDifficulty
{
    Easy = 0,
    Hard = 1,
    Extreme = 2,
}
