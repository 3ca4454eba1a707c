/// <summary>
/// Kind of a raid event (RaidEvent table Type). No value is named in the code.
/// </summary>
public enum ERaidEventType
{
}
