/// <summary>
/// Voice packs; the name (lower case) is part of the voice bundle path, the number is kept in PlayerPrefs.
/// </summary>
public enum eVoiceKind
{
    TW = 0,
    /// <summary>No voice: talks play silent.</summary>
    None = -1,
}
