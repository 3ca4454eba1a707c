/// <summary>
/// Analytics and log action names of decoration requests.
/// </summary>
public enum eDecorationAction
{
    Buy = 0,
    Apply = 1,
}
