/// <summary>
/// How a buff is received.
/// </summary>
public enum E_BuffReceive
{
}
