/// <summary>
/// Where a tutorial message or highlight is placed.
/// </summary>
public enum ETutorialAlign
{
    Left = 0,
    Right = 1,
    Slider = 2,
}
