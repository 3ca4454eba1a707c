/// <summary>
/// Whether a finished event stays on the map.
/// </summary>
public enum E_EventTiming
{
    NotPermanent = 0,
    IsPermanent = 1,
}
