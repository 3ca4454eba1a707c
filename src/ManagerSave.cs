/// <summary>
/// The player's saved state, filled from the sign-in reply and kept up to date by the server
/// replies.
/// </summary>
public class ManagerSave
{
    /// <summary>
    /// The signed-in player. It starts as an empty player so screens shown before sign-in read
    /// empty values instead of failing.
    /// </summary>
    public static unitPlayer Player = new unitPlayer();
}
