/// <summary>
/// What a ticket is used for (Ticket table UseType; old tables without the column read 0). No value
/// is named in the code.
/// </summary>
public enum ETicketUseType
{
}
