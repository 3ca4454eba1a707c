using System;
using System.Collections.Generic;

/// <summary>
/// The pet interactions left today (walk, feed, award), their cool-downs, the team space and
/// the shop items placed on the toy places.
/// </summary>
public class unitInteractiveData
{
    public int WalkCount;
    public int FeedCount;
    public int AwardCount;
    /// <summary>How many pets may walk in the base.</summary>
    public int TeamSpaceCount;
    /// <summary>When the next walk can be done.</summary>
    public DateTime WalkCdTime;
    /// <summary>When the counts are given again.</summary>
    public DateTime ResetTime;
    /// <summary>The uuid of the shop item on each toy place.</summary>
    public Dictionary<int, string> ToySlots = new Dictionary<int, string>();

    /// <summary>Seconds until the next walk; 0 when it can be done.</summary>
    public int LeftWalkCd
    {
        get { return Math.Max(0, (int)(WalkCdTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds); }
    }

    public bool Walkable { get { return WalkCount > 0 && LeftWalkCd <= 0; } }
    public bool Feedable { get { return FeedCount > 0; } }
    public bool Awardable { get { return AwardCount > 0; } }

    public void SetWalkCdTime(string inTime)
    {
        WalkCdTime = Util.DateTimeHelper.GetDateTime(inTime);
    }

    public void SetResetTime(string inTime)
    {
        ResetTime = Util.DateTimeHelper.GetDateTime(inTime);
    }

    /// <summary>An empty uuid empties the toy place.</summary>
    public void SetToySlot(int inIndex, string inUUID)
    {
        if (string.IsNullOrEmpty(inUUID))
            ToySlots.Remove(inIndex);
        else
            ToySlots[inIndex] = inUUID;
    }

    /// <summary>The toy place holding the shop item; -1 when it is on none.</summary>
    public int GetToySlotId(string inUUID)
    {
        foreach (KeyValuePair<int, string> slot in ToySlots)
        {
            if (slot.Value == inUUID)
                return slot.Key;
        }
        return -1;
    }

    /// <summary>The shop item on the toy place; null when it is empty.</summary>
    public unitShopItem GetSlotShopItem(int inIndex)
    {
        string uuid;
        return ToySlots.TryGetValue(inIndex, out uuid) ? ManagerSave.Player.FindShopItem(uuid) : null;
    }
}
