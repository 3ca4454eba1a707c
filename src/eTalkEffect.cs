/// <summary>
/// Screen effect of a talk.
/// </summary>
public enum eTalkEffect
{
    None = 0,
    /// <summary>The speaker's picture shakes.</summary>
    ShakeNormal = 1,
    /// <summary>The speaker's picture jolts up and down in fright.</summary>
    Frighten = 2,
    /// <summary>The toilet show (TalkToiletUI) plays before the line goes on.</summary>
    Toilet = 3,
}
