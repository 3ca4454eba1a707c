/// <summary>
/// Place of a speaker on the talk screen.
/// </summary>
public enum E_Seat
{
    None = 0,
    Left = 1,
    Right = 2,
    Mid = 3,
    /// <summary>Both the left and the right speaker.</summary>
    Both = 4,
}
