/// <summary>
/// Typed reads of JSONObject fields.
/// </summary>
public static class JSONObjectExtension
{
    /// <summary>
    /// Field inKey as an int: a number, or a string holding one (game-data tables write numbers
    /// either way). 0 when the field is missing or holds no number.
    /// </summary>
    public static int GetIntValue(this JSONObject inJson, string inKey)
    {
        JSONObject field = inJson[inKey];
        if (field == null)
        {
            return 0;
        }
        if (field.str != null)
        {
            int value;
            return int.TryParse(field.str, out value) ? value : 0;
        }
        return field.IntNum;
    }
}
