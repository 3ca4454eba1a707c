/// <summary>
/// Kind of a condition an event needs before it opens.
/// </summary>
public enum E_PrerequisitesKind
{
    None = 0,
    Event = 1,
    Mission = 2,
    Owner = 3,
    Achievement = 4,
    DayOfWeek = 5,
    DateTime = 6,
    BetweenChapters = 7,
}
