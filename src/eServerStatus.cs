/// <summary>
/// Load of a game server: the server list's "pop" number, cast as is (0 is listed last). No value
/// is named in the code.
/// </summary>
public enum eServerStatus
{
}
