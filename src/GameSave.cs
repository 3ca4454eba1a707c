using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;

/// <summary>
/// Applies blocks of server data to the saved player (ManagerSave.GameSave): mails, items or
/// materials taken by an event, items given away, equipment sold.
/// </summary>
public class GameSave
{
    static unitPlayer Player { get { return ManagerSave.Player; } }

    #region Mails
    /// <summary>
    /// Adds the mails of an Info_Mails reply ("list": {id, title, content, sender, create_time,
    /// expire_time, gift: [[kind, id, count]...]}); a mail already held is not added twice.
    /// </summary>
    public void AddMail(JSONObject inJson)
    {
        if (inJson == null || !inJson.HasField("list"))
            return;
        JSONObject list = inJson["list"];
        for (int i = 0; i < list.Count; i++)
        {
            JSONObject node = list[i];
            long mailId = node["id"].LongNum;
            if (Player.Mails.Exists(x => x.MailID == mailId))
                continue;
            baseMail mail = new baseMail();
            mail.MailID = mailId;
            mail.MailTitle = node.GetStrValue("title");
            mail.MailContent = node.GetStrValue("content");
            mail.MailSenderID = node.GetStrValue("sender");
            mail.CreateMailTime = Util.DateTimeHelper.GetDateTime(node.GetStrValue("create_time"));
            mail.ExpireMailTime = Util.DateTimeHelper.GetDateTime(node.GetStrValue("expire_time"));
            mail.MailGiftList = new List<baseGift>();
            if (node.HasField("gift"))
            {
                JSONObject gifts = node["gift"];
                for (int g = 0; g < gifts.Count; g++)
                {
                    mail.MailGiftList.Add(new baseGift
                    {
                        GiftKind = (E_OwnerKind)gifts[g][0].IntNum,
                        GiftID = gifts[g][1].IntNum,
                        GiftCount = gifts[g][2].IntNum
                    });
                }
            }
            Player.Mails.Add(mail);
        }
        UpdateMailIndex();
    }

    public void DecMail(long inMailId)
    {
        Player.Mails.RemoveAll(x => x.MailID == inMailId);
    }

    /// <summary>Keeps the mails newest first and LastMailID at the highest id held.</summary>
    public void UpdateMailIndex()
    {
        Player.Mails.Sort((a, b) => b.MailID.CompareTo(a.MailID));
        foreach (baseMail mail in Player.Mails)
        {
            if (mail.MailID > Player.LastMailID)
                Player.LastMailID = mail.MailID;
        }
    }
    #endregion

    #region Items, materials, equipment
    /// <summary>Applies the reply's "take" list to the items held.</summary>
    public void FinishDecItems(JSONObject inJson)
    {
        foreach (Take take in ReadTakes(inJson))
            NetworkUpdate.TakeUpdateItem(take);
    }

    /// <summary>Applies the reply's "take" list to the materials held.</summary>
    public void FinishDecMaterials(JSONObject inJson)
    {
        foreach (Take take in ReadTakes(inJson))
            NetworkUpdate.TakeUpdateMaterial(take);
    }

    static List<Take> ReadTakes(JSONObject inJson)
    {
        List<Take> takes = new List<Take>();
        if (inJson == null || !inJson.HasField("take"))
            return takes;
        JSONObject list = inJson["take"];
        for (int i = 0; i < list.Count; i++)
        {
            takes.Add(new Take
            {
                kind = list[i].GetIntValue("kind"),
                id = list[i].GetIntValue("id"),
                surplusNum = list[i].GetIntValue("surplusNum"),
                uuid = list[i].GetStrValue("uuid")
            });
        }
        return takes;
    }

    /// <summary>Sets the count of an item held; an item not held is added with that count.</summary>
    public void UpdateItem(int inDataId, int inCount)
    {
        unitItem item = Player.FindItem(inDataId);
        if (item == null)
        {
            item = new unitItem();
            item.Item_SetInfo(inDataId);
            Player.Items.Add(item);
        }
        item.OwnerCount = inCount;
    }

    public void DecItemByDataID(int inDataId)
    {
        Player.Items.RemoveAll(x => x.DataID == inDataId);
    }

    /// <summary>Removes a sold equipment and takes it off the character wearing it.</summary>
    public void DecEquip(string inUUID)
    {
        Player.Equips.RemoveAll(x => x.UUID == inUUID);
        foreach (unitCharacter character in Player.Characters)
        {
            if (character.EquipUUID == inUUID)
                character.EquipUUID = string.Empty;
        }
    }
    #endregion
}
