/// <summary>
/// What RenewManager.SendRenewData hands to the listeners of a renew key: a text to show and the
/// number behind it.
/// </summary>
public class RenewData
{
    public string TextString;
    public int UpdateNumber;
}
