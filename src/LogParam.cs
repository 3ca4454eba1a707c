/// <summary>
/// Analytics record of a reward or cost applied to the player (event, action, label, value).
/// </summary>
public class LogParam
{
    public string Event;
    public string Action;
    public string Label;
    public long Value;
}
