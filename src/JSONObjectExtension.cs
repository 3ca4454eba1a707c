/// <summary>
/// Typed reads of JSONObject fields.
/// </summary>
public static class JSONObjectExtension
{
    /// <summary>
    /// The field at the path inKeys (each key one level down, e.g. "visit", "cosplay") as an
    /// int: a number, or a string holding one (game-data tables write numbers either way). 0
    /// when a key is missing or the field holds no number.
    /// </summary>
    public static int GetIntValue(this JSONObject inJson, params string[] inKeys)
    {
        return inJson.GetIntValue(0, inKeys);
    }

    /// <summary>
    /// As GetIntValue(inKeys), with inDefault when a key is missing or the field holds no
    /// number.
    /// </summary>
    public static int GetIntValue(this JSONObject inJson, int inDefault, params string[] inKeys)
    {
        JSONObject field = inJson;
        foreach (string key in inKeys)
        {
            field = field == null ? null : field[key];
        }
        if (field == null || field.list != null)
        {
            return inDefault;
        }
        if (field.str != null)
        {
            int value;
            return int.TryParse(field.str, out value) ? value : inDefault;
        }
        string text = field.ToString();
        return text == "null" || text == "true" || text == "false" ? inDefault : field.IntNum;
    }

    /// <summary>
    /// The field at the path inKeys (each key one level down, e.g. "error", "code") as a
    /// string: a string's text, or a number or bool as JSON writes it. Empty when a key is
    /// missing or the value is null, an object or an array.
    /// </summary>
    public static string GetStrValue(this JSONObject inJson, params string[] inKeys)
    {
        JSONObject field = inJson;
        foreach (string key in inKeys)
        {
            field = field == null ? null : field[key];
        }
        if (field == null || field.list != null)
        {
            return string.Empty;
        }
        if (field.str != null)
        {
            return field.str;
        }
        string text = field.ToString();
        return text == "null" ? string.Empty : text;
    }
}
