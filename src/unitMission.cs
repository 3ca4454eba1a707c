/// <summary>
/// The player's progress in a mission (ManagerSave.Flags.MissionFlags).
/// </summary>
public class unitMission
{
    public int ID;
    /// <summary>The step of the mission reached.</summary>
    public int Step;
    /// <summary>How much of the mission's request is done.</summary>
    public int MissionCount;
}
