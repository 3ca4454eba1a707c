/// <summary>
/// Whom a launch condition targets.
/// </summary>
public enum E_LaunchTargetType
{
    None = 0,
}
