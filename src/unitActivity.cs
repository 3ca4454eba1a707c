/*
 * Editor-side record of one timed activity: id, type, time window, rewards, notification keys and
 * a list of exchange entries. Through IEditorData it reads and writes itself as one ';'-separated
 * CSV line, while the localized name is kept apart in a localization dictionary keyed by KeyName.
 * Clone and SetData copy another activity; they duplicate the exchange entries but share the
 * Rewards list. The string properties look up localization keys and insert the activity's Name
 * into the text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;


[Serializable]
public class unitActivity : IEditorData
{
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;
	public int Id;
    public ActivityType ActivityType;
    public string StarTime;
    public string EndTime;
    public int Amount;
    public string IconId;
    /// <summary>
    /// Field initializers keep the list and keys non-null for a new activity before any CSV read or
    /// SetData.
    /// </summary>
    public List<baseGift> Rewards = new List<baseGift>();

    public string RewardTitleKey = string.Empty;
    public string RewardContentKey = string.Empty;

    public ETTCrystalType CrystalType;

    public bool Enable = true;

    public bool UseNotification;

    public string NotificationTitleKey = string.Empty;
    public string NotificationMessageKey = string.Empty;

    public string Banner;
    public int DisplayTicketId;

    public List<ExangeActivity> ExangeList = new List<ExangeActivity>();

    public string ItemFrame;

    public string Pattern;

    /// <summary>
    /// This explicit interface member forwards to the typed Clone below.
    /// </summary>
    IEditorData IEditorData.Clone()
    {
        return Clone();

    }

    public unitActivity()
    {
    }

    public string Name { get { return LocalizeName.GetMessage(); } }
    public string KeyName { get { return string.Format(LocalizeKeyName, Id); } }

    public void SetData(unitActivity inOther)
    {
        LocalizeName = inOther.LocalizeName;
        Id = inOther.Id;
        this.ActivityType = inOther.ActivityType;
        StarTime = inOther.StarTime;
        EndTime = inOther.EndTime;
        Amount = inOther.Amount;
        IconId = inOther.IconId;
        // The list itself is assigned, so the copy and the source share one Rewards list. Its
        // baseGift entries are structs.
        Rewards = inOther.Rewards;
        RewardTitleKey = inOther.RewardTitleKey;
        RewardContentKey = inOther.RewardContentKey;
        CrystalType = inOther.CrystalType;
        Enable = inOther.Enable;
        UseNotification = inOther.UseNotification;
        NotificationTitleKey = inOther.NotificationTitleKey;
        NotificationMessageKey = inOther.NotificationMessageKey;
        Banner = inOther.Banner;
        DisplayTicketId = inOther.DisplayTicketId;
        // Each exchange entry goes through the ExangeActivity copy constructor, which also clones
        // its ticket costs, so editing the copy leaves the source intact. A null source list
        // throws here.
        ExangeList = inOther.ExangeList.ConvertAll(x => new ExangeActivity(x));
        ItemFrame = inOther.ItemFrame;
        Pattern = inOther.Pattern;
    }

    /// <summary>
    /// 複製
    /// </summary>
    public unitActivity Clone()
    {
        var newActivity = new unitActivity();
        newActivity.SetData(this);
        return newActivity;
    }

    //開始日期時間
    public DateTime GetStartTime()
    {
        // StarTime and EndTime are stored as text and converted to DateTime by DateTimeHelper on
        // each call.
        var newTime = DateTimeHelper.GetDateTime(StarTime);
        return newTime;
    }
    //結束日期時間
    public DateTime GetEndDateTime()
    {
        var newTime = DateTimeHelper.GetDateTime(EndTime);
        return newTime;
    }
    //結束日期
    public string GetEndDateString()
    {
        // Uses a 24-hour clock to the minute. In a .NET custom format, '/' is replaced by the
        // culture's date separator.
        return GetEndDateTime().ToString("yyyy/MM/dd HH:mm");
    }
    //開始日期
    public string GetStartDateString()
    {
        return GetStartTime().ToString("yyyy/MM/dd HH:mm");
    }

    /// <summary>
    /// The localized text is a format string whose {0} receives the activity Name.
    /// </summary>
    public string NotificationTitle { get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationTitleKey), Name); } }

    public string NotificationMessage { get { return string.Format(LocalizeManager.Instance.GetMessage(NotificationMessageKey), Name); } }

    public string RewardTitle { get { return string.Format(LocalizeManager.Instance.GetMessage(RewardTitleKey), Name); } }
    public string RewardContent { get { return string.Format(LocalizeManager.Instance.GetMessage(RewardContentKey), Name); } }

    #region IEditorData

    public int DataEditorId()
    {
        return Id;
    }

    public string DataEditorName()
    {
        return LocalizeName.GetEditorMessage();
    }

    public void SetData(IEditorData inOther)
    {
        // `as` yields null for any other type, and SetData then throws on the first field read.
        SetData(inOther as unitActivity);
    }

    public void ReadCsvLine(string inLine)
    {
        string tmpStr = string.Empty;
        // Each call yields the next field, in the order WriteCsvLine writes them, so no value may
        // contain ';'.
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        // int.Parse throws on empty or non-numeric text, so Id, ActivityType and Amount must be
        // present and numeric.
        Id = int.Parse(tmpStr);
        // The second field is the name. It is dropped here because ReadCsvLineLocalize sets
        // LocalizeName.
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        ActivityType = (ActivityType)int.Parse(tmpStr);
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        StarTime = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        EndTime = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        Amount = int.Parse(tmpStr);
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        IconId = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        // Rewards is JSON of a ListData wrapper, in the form WriteCsvLine produces with
        // JsonUtility.
        ListData<baseGift> tmpRewards = JsonUtility.FromJson<ListData<baseGift>>(tmpStr);
        Rewards = tmpRewards.Datas;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        RewardTitleKey = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        RewardContentKey = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
    
        int parsedValue;
        // Unlike the numeric fields above, a blank or unparsable crystal type falls back to None
        // instead of throwing.
        if (int.TryParse(tmpStr, out parsedValue))
        {
            CrystalType = (ETTCrystalType)parsedValue;
        }
        else
        {
            CrystalType = ETTCrystalType.None;
        }

        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        // Only the exact text 1 counts as true; anything else, including blank, is false.
        Enable = tmpStr.Equals("1");
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        UseNotification = tmpStr.Equals("1");
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        NotificationTitleKey = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        NotificationMessageKey = tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        Banner = string.IsNullOrEmpty(tmpStr) ? string.Empty : tmpStr;
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        // A blank ticket id becomes 0, but non-blank text that isn't a number still throws.
        DisplayTicketId = string.IsNullOrEmpty(tmpStr) ? 0 : int.Parse(tmpStr);
        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        // Blank text gives a new empty list. Otherwise JsonUtility builds new ExangeActivity
        // objects from the ListData wrapper.
        ExangeList = string.IsNullOrEmpty(tmpStr) ? new List<ExangeActivity>() : JsonUtility.FromJson<ListData<ExangeActivity>>(tmpStr).Datas;

        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        ItemFrame = string.IsNullOrEmpty(tmpStr) ? string.Empty : tmpStr;

        tmpStr = buhoCryptography.CutStrBeforeKey(ref inLine, ";");
        Pattern = string.IsNullOrEmpty(tmpStr) ? string.Empty : tmpStr;
    }

    /// <summary>
    /// Titles follow the same column order as WriteCsvLine. Keep both in step with ReadCsvLine when
    /// adding a field.
    /// </summary>
    public string WriteCsvTitle()
    {
        string tmpStr = string.Empty;
        tmpStr += "Id;";
        tmpStr += "Name;";
        tmpStr += "ActivityType;";
        tmpStr += "StarTime;";
        tmpStr += "EndTime;";
        tmpStr += "Amount;";
        tmpStr += "IconId;";
        tmpStr += "Rewards;";
        tmpStr += "RewardTitle;";
        tmpStr += "RewardContent;";
        tmpStr += "CrystalType;";
        tmpStr += "Enable;";
        tmpStr += "UseNotification;";
        tmpStr += "NotificationTitleKey;";
        tmpStr += "NotificationMessageKey;";
        tmpStr += "Banner;";
        tmpStr += "DisplayTicketId;";
        tmpStr += "ExangeList;";

        tmpStr += "ItemFrame;";
        tmpStr += "Pattern;";
        return tmpStr;
    }

    public string WriteCsvLine()
    {
        string tmpStr = string.Empty;
        tmpStr += string.Format("{0};", Id);
        tmpStr += string.Format("{0};", LocalizeName.GetEditorMessage());
        tmpStr += string.Format("{0};", (int)ActivityType);
        tmpStr += string.Format("{0};", StarTime);
        tmpStr += string.Format("{0};", EndTime);
        tmpStr += string.Format("{0};", Amount);
        tmpStr += string.Format("{0};", IconId);
        // Unity's JsonUtility cannot serialize a bare list at the top level, so lists are written
        // wrapped in ListData.
        var tmpRewards = JsonUtility.ToJson(new ListData<baseGift>(Rewards));
        tmpStr += string.Format("{0};", tmpRewards);
        tmpStr += string.Format("{0};", RewardTitleKey);
        tmpStr += string.Format("{0};", RewardContentKey);
        tmpStr += string.Format("{0};", (int)CrystalType);
        tmpStr += string.Format("{0};", Enable ? "1" : "0");
        tmpStr += string.Format("{0};", UseNotification ? "1" : "0");
        tmpStr += string.Format("{0};", NotificationTitleKey);
        tmpStr += string.Format("{0};", NotificationMessageKey);
        tmpStr += string.Format("{0};", Banner);
        tmpStr += string.Format("{0};", DisplayTicketId);
        var tmpExange = JsonUtility.ToJson(new ListData<ExangeActivity>(ExangeList));
        tmpStr += string.Format("{0};", tmpExange);
        tmpStr += string.Format("{0};", ItemFrame);
        tmpStr += string.Format("{0};", Pattern);
        return tmpStr;
    }

    //取出CSV較複雜的本地化字串資料
    public void ReadCsvLineLocalize(EditorLocalizeData inLocalizeDatas)
    {
        // Looks up the message by KeyName, so Id must already be read. For example, Id 7 gives the
        // key 7_Name.
        LocalizeName = inLocalizeDatas.GetMessage(KeyName);
    }

    public void WriteCsvLineLocalize(ref Dictionary<string, baseLocalMessage> outLocalizeDatas)
    {
        // The indexer assignment adds the entry for this key or overwrites an existing one.
        outLocalizeDatas[KeyName] = LocalizeName;
    }

    #endregion
}
