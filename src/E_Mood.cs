/// <summary>
/// Mood mark over a speaker in a conversation.
/// </summary>
public enum E_Mood
{
    None = 0,
    Love = 1,
    Exclamation = 2,
    Question = 3,
    Sweat = 4,
    Angry = 5,
    Flower = 6,
    Speechless = 7,
    Upset = 8,
}
