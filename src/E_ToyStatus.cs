/// <summary>
/// State of a placed toy.
/// </summary>
public enum E_ToyStatus
{
    Init = 0,
    /// <summary>Placed, not woken yet (BuffData's name for Init).</summary>
    Idle = Init,
    Working = 2,
    Getting = 3,
    /// <summary>Played out, its output waiting (BuffData's name for Getting).</summary>
    Collect = Getting,
}
