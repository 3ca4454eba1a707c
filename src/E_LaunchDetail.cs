/// <summary>
/// What a launch condition triggers.
/// </summary>
public enum E_LaunchDetail
{
    None = 0,
}
