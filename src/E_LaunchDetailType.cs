/// <summary>
/// Whether a launch condition's value is a number or a percentage.
/// </summary>
public enum E_LaunchDetailType
{
    None = 0,
}
