/// <summary>
/// Log action names of ticket use.
/// </summary>
public enum eUseTicketAction
{
    Lottery = 0,
}
