/// <summary>
/// Pet interaction; the number is sent to the server ("action"/"type") and comes back in the reply.
/// </summary>
public enum EInteractiveAction
{
    Walk = 1,
    Feed = 2,
    Award = 3,
}
