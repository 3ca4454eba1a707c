using System;

/// <summary>
/// One row of the Biscuit part of the Parameter table, kept as read.
/// </summary>
[Serializable]
public class baseParaBiscuit
{
    [NonSerialized]
    public JSONObject Data;

    public void Init(JSONObject inJson)
    {
        Data = inJson;
    }
}
