/// <summary>
/// How the loading bar counts: OneByOne (the zero value) adds one step a call, Percent sets the value.
/// </summary>
public enum eLoadingPercent
{
    OneByOne = 0,
    Percent = 1,
}
