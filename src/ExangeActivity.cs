/*
 * Holds one exchange entry for an activity: a list of ticket costs, a lottery reward id, a count
 * limit and a daily-refresh flag. The copy constructor and SetData clone each ExangeData, so
 * copies don't share cost entries. ToJson writes the entry as a JSONObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活動兌換用資料
/// </summary>
[System.Serializable]
public class ExangeActivity
{
    /// <summary>
    /// 消耗的票券資料
    /// </summary>
    public List<ExangeData> ConsumeData;
    /// <summary>
    /// 獎勵
    /// </summary>
    public int LotteryId;
    /// <summary>
    /// 最大兌換次數
    /// </summary>
    public int MayChangeCount;
    /// <summary>
    /// 每天自動刷新兌換次數
    /// </summary>
    public bool RefreshEveryDay;

    public string GiftIcon;

    public ExangeActivity()
    {
        ConsumeData = new List<ExangeData>();
        RefreshEveryDay = false;
        MayChangeCount = 999;
        GiftIcon = string.Empty;
        // A new entry starts with one empty cost row, with TicketId and TicketCount both 0.
        ConsumeData.Add(new ExangeData());
    }

    public ExangeActivity(ExangeActivity inOther)
    {
        SetData(inOther);
    }

    public void SetData(ExangeActivity inOther)
    {
        // ConvertAll with Clone creates new ExangeData objects. A null inOther or a null
        // ConsumeData throws here.
        ConsumeData = inOther.ConsumeData.ConvertAll(x => x.Clone());
        RefreshEveryDay = inOther.RefreshEveryDay;
        MayChangeCount = inOther.MayChangeCount;
        GiftIcon = inOther.GiftIcon;
        LotteryId = inOther.LotteryId;
    }

    public JSONObject ToJson()
    {
        JSONObject root = new JSONObject();
        JSONObject consumeData = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < ConsumeData.Count; i++)
        {
            // The cost list is written as a JSON array in list order.
            consumeData.Add(ConsumeData[i].ToJson());
        }
        root.AddField("ConsumeData", consumeData);
        root.AddField("RefreshEveryDay", RefreshEveryDay);

        root.AddField("MayChangeCount", MayChangeCount);
        root.AddField("LotteryId",LotteryId);

        return root;
    }
}
