using System;
using System.Collections.Generic;

/// <summary>
/// How many exchanges are left for each exchange of an activity.
/// </summary>
[Serializable]
public class ActivityAvaliable
{
    public int ActivityId;
    public List<int> CountList = new List<int>();

    public ActivityAvaliable Clone()
    {
        return new ActivityAvaliable { ActivityId = ActivityId, CountList = new List<int>(CountList) };
    }
}
