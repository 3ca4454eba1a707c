/// <summary>
/// Mood mark over a speaker in a conversation.
/// </summary>
public enum E_Mood
{
    None = 0,
}
