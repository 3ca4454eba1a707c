/// <summary>
/// State of a costume's wear button in CosplayUI, checked in this order: no character, costume
/// not owned (buy), owned and not worn (wear), already worn. The number picks the button text.
/// </summary>
public enum MakeUpType
{
    NoCharacter = 0,
    NoCosplay = 1,
    HaveCosplay = 2,
    Done = 3,
}
