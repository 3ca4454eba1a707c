using System;

/// <summary>
/// The Dailys table, read as one object and kept as read.
/// </summary>
[Serializable]
public class baseDaily
{
    [NonSerialized]
    public JSONObject Data;

    public void Init(JSONObject inJson)
    {
        Data = inJson;
    }
}
