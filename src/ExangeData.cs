/*
 * Holds one ticket cost as a ticket id plus a count. Clone gives an independent copy because both
 * fields are ints, and ToJson writes them under matching keys.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ExangeData
{
    public int TicketId;
    public int TicketCount;
    public ExangeData()
    {

    }

    public ExangeData Clone()
    {
        return MemberwiseClone() as ExangeData;
    }

    public JSONObject ToJson()
    {
        JSONObject root = new JSONObject();
        root.AddField("TicketId", TicketId);
        root.AddField("TicketCount", TicketCount);
        return root;
    }
}
