/*
 * Holds reminder definitions loaded from JSON, each with a trigger event, a display rule, a count
 * and a list of localized messages. Every message carries its reminder's ID and its position in
 * that list, which together form its localization key. ReIndex, SetData and Init(JSONObject) keep
 * those two numbers in step with the owning reminder.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class baseChocoRemindMessage
{
    public const string LocalizeKeyRemindMessage = "{0}_{1}_RemindMessage";
    public baseLocalMessage LocalizeRemindMessage;

    public int ChocoRemindId;
    public int MessageId;

    /// <summary>
    /// ChocoRemindId 3 with MessageId 2 gives "3_2_RemindMessage".
    /// </summary>
    public string KeyRemindMessage { get { return string.Format(LocalizeKeyRemindMessage, ChocoRemindId, MessageId); } }
    public string RemindMessage { get { return LocalizeRemindMessage.GetMessage(); } }

    public void SetData(baseChocoRemindMessage inRemind)
    {
        ChocoRemindId = inRemind.ChocoRemindId;
        MessageId = inRemind.MessageId;
        LocalizeRemindMessage = inRemind.LocalizeRemindMessage;
    }

    public baseChocoRemindMessage Clone()
    {
        baseChocoRemindMessage chocoRemindMessage = new baseChocoRemindMessage();
        chocoRemindMessage.SetData(this);
        return chocoRemindMessage;
    }
}

[Serializable]
public class baseChocoRemind
{
    public int ID;
    public List<baseChocoRemindMessage> RemindMsgs = new List<baseChocoRemindMessage>();    
    public E_ChocoRemindKind Event;                //觸發事件時間    
    public int Chick;                       //亂數，0：一律顯示，1：一律不顯示要用亂數決定，2：1/3機率要顯示
    public int Count;
    public bool Enable;           //是否可用
    #region Function
    /// <summary>
    /// After reordering, this stamps each message with this reminder's ID and its list index. A
    /// null list is left alone.
    /// </summary>
    public void ReIndex()
    {
        if (null == RemindMsgs) return;
        for (int i = 0; i < RemindMsgs.Count; i++)
        {
            baseChocoRemindMessage r = RemindMsgs[i];
            r.ChocoRemindId = ID;
            r.MessageId = i;
            RemindMsgs[i] = r;
        }
    }

    public void Init()
    {
        ID = 0;
        RemindMsgs = new List<baseChocoRemindMessage>();
        Event = E_ChocoRemindKind.NewMail;
        Chick = 0;
        Count = 0;
    }

    public void SetData(baseChocoRemind inOther)
    {
        // A null source resets to defaults through Init instead of throwing; Enable is not
        // touched.
        if (null == inOther)
        {
            Init();
            return;
        }
        ID = inOther.ID;        
        Event = inOther.Event;
        Chick = inOther.Chick;
        Count = inOther.Count;
        RemindMsgs = new List<baseChocoRemindMessage>();
        foreach (baseChocoRemindMessage i in inOther.RemindMsgs)
        {
            // Each message is cloned and restamped with this reminder's ID, while its MessageId is
            // kept from the source.
            baseChocoRemindMessage r = i.Clone();
            r.ChocoRemindId = ID;
            RemindMsgs.Add(r);
        }
    }

    public void Init(JSONObject _json)
    {
        this.Init();
        // Reads "ID", "list", "event", "check" and "count" through the indexer. Each entry of
        // "list" initializes a localized message whose MessageId is its index.
        this.ID = _json["ID"].IntNum;
        RemindMsgs.Clear();
        for (int i = 0; i < _json["list"].Count; i++)
        {
            baseChocoRemindMessage r = new baseChocoRemindMessage();
            r.ChocoRemindId = ID;
            r.MessageId = i;
            r.LocalizeRemindMessage = new baseLocalMessage();
            r.LocalizeRemindMessage.Init(_json["list"][i]);
            RemindMsgs.Add(r);
        }
        this.Event = (E_ChocoRemindKind)_json["event"].IntNum;
        this.Chick = _json["check"].IntNum;
        this.Count = _json["count"].IntNum;
    }
    #endregion
}

public class unitChocoRemind
{
}
