using Util;

/// <summary>
/// Tells the screens that some shown value changed (a guild's member count, new chat...): each
/// renew key is an event of FrameworkManager, and the screens that show the value register for it.
/// </summary>
public class RenewManager : Framework
{
    public void SendRenewData(string inRenewKey, RenewData inData)
    {
        FrameworkManager.Instance.SendMessage(inRenewKey, inData);
    }
}
