/// <summary>
/// Place of a speaker on the talk screen.
/// </summary>
public enum E_Seat
{
    None = 0,
}
