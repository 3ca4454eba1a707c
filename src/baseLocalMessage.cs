using System;

/// <summary>
/// One localized text: its key in the message table and one column per language (Msg0 is the
/// editor language, the others follow ELanguage).
/// </summary>
[Serializable]
public class baseLocalMessage
{
    public string ItsKey;

    public string Msg0;
    public string Msg1;
    public string Msg2;
    public string Msg3;
    public string Msg4;
    public string Msg5;
    public string Msg6;
    public string Msg7;
    public string Msg8;
    public string Msg9;

    /// <summary>
    /// The text in the current language. A column left empty falls back to the editor language
    /// (Msg0); a missing text is an empty string, never null.
    /// </summary>
    public string GetMessage()
    {
        string message = GetColumn((int)LocalizeManager.Instance.CurrentLanguage);
        return string.IsNullOrEmpty(message) ? GetEditorMessage() : message;
    }

    /// <summary>
    /// The text in the editor language, the one the data tools write.
    /// </summary>
    public string GetEditorMessage()
    {
        return Msg0 ?? string.Empty;
    }

    /// <summary>
    /// Reads the fields of a JSON object written the same way as the tables ({"ItsKey":..,
    /// "Msg0":..}); fields that are absent are left as they are.
    /// </summary>
    public void Init(JSONObject inJson)
    {
        if (inJson == null)
            return;

        ItsKey = ReadString(inJson, "ItsKey", ItsKey);
        Msg0 = ReadString(inJson, "Msg0", Msg0);
        Msg1 = ReadString(inJson, "Msg1", Msg1);
        Msg2 = ReadString(inJson, "Msg2", Msg2);
        Msg3 = ReadString(inJson, "Msg3", Msg3);
        Msg4 = ReadString(inJson, "Msg4", Msg4);
        Msg5 = ReadString(inJson, "Msg5", Msg5);
        Msg6 = ReadString(inJson, "Msg6", Msg6);
        Msg7 = ReadString(inJson, "Msg7", Msg7);
        Msg8 = ReadString(inJson, "Msg8", Msg8);
        Msg9 = ReadString(inJson, "Msg9", Msg9);
    }

    private static string ReadString(JSONObject inJson, string inField, string inDefault)
    {
        JSONObject value = inJson[inField];
        return value == null ? inDefault : value.str;
    }

    private string GetColumn(int inIndex)
    {
        switch (inIndex)
        {
            case 0: return Msg0;
            case 1: return Msg1;
            case 2: return Msg2;
            case 3: return Msg3;
            case 4: return Msg4;
            case 5: return Msg5;
            case 6: return Msg6;
            case 7: return Msg7;
            case 8: return Msg8;
            case 9: return Msg9;
            default: return null;
        }
    }
}
