/// <summary>
/// The paw transition the loading panel plays; None plays none.
/// </summary>
public enum ETransition
{
    None = 0,
    EnterScene = 1,
    LeaveScene = 2,
    Black = 3,
}
