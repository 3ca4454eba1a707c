using System;

/// <summary>
/// One game parameter of the Parameter table: a key and its number.
/// </summary>
[Serializable]
public class baseParameter
{
    public string ParaKey = string.Empty;
    public float ParaValue;

    public void Init(JSONObject inJson)
    {
        ParaKey = inJson.GetStrValue("ParaKey");
        ParaValue = inJson["ParaValue"] == null ? 0f : inJson["ParaValue"].f;
    }
}
