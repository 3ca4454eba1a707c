/// <summary>
/// Hint shown in a little game.
/// </summary>
public enum eLittleHintType
{
    FastClick = 0,
    PerfectClick = 1,
    GreatClick = 2,
    GoodClick = 3,
    FastQuiz = 4,
    MemorySearch = 5,
    Parkour = 6,
    SaveDog = 7,
}
