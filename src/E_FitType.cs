/// <summary>
/// Kind of a despatch fit condition; the number is the first entry of the server's fit list.
/// </summary>
public enum E_FitType
{
    Mold = 0,
    Feature = 1,
    Property = 2,
}
