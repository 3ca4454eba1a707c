/// <summary>
/// Screen effect of a talk.
/// </summary>
public enum eTalkEffect
{
    None = 0,
}
