/// <summary>
/// An event the player has done (ManagerSave.Flags.EventFlags).
/// </summary>
public class EventFlag
{
    public int EventID;
}
