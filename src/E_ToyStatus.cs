/// <summary>
/// State of a placed toy.
/// </summary>
public enum E_ToyStatus
{
    Init = 0,
    Idle = 1,
    Working = 2,
    Getting = 3,
    Collect = 4,
}
