using System;
using System.Collections.Generic;

/// <summary>
/// One mail in the player's mail box, as the server lists it (GameSave.AddMail).
/// </summary>
[Serializable]
public class baseMail
{
    public long MailID;
    public string MailTitle = string.Empty;
    public string MailContent = string.Empty;
    public string MailSenderID = string.Empty;
    public DateTime CreateMailTime;
    public DateTime ExpireMailTime;
    public List<baseGift> MailGiftList = new List<baseGift>();

    /// <summary>
    /// True when the mail carries an annex (gifts to claim).
    /// </summary>
    public bool CheckAnnex()
    {
        return MailGiftList != null && MailGiftList.Count > 0;
    }
}
