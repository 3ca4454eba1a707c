/// <summary>
/// Mood band of a pet, from its mood value (Bad up to MoodWorseMax, Ordinary up to MoodOrdinaryMax).
/// </summary>
public enum ECharMood
{
    Bad = 0,
    Ordinary = 1,
    Great = 2,
}
