/// <summary>
/// Kind of an achievement (Achievement table).
/// </summary>
public enum E_AchievementKind
{
    DailyAchimentFinishedCount = 0,
}
