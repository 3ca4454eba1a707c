/// <summary>
/// The event that triggers a remind message (ChocoRemind table "event").
/// </summary>
public enum E_ChocoRemindKind
{
    NewMail = 0,
}
