using System.Collections.Generic;

/// <summary>
/// The localized texts the data editor reads beside a CSV table, by key (the keys the rows build,
/// such as "{Id}_Name"); rows take their baseLocalMessage from it in ReadCsvLineLocalize.
/// </summary>
public class EditorLocalizeData
{
    private readonly Dictionary<string, baseLocalMessage> _datas;

    public EditorLocalizeData(Dictionary<string, baseLocalMessage> inDatas)
    {
        _datas = inDatas ?? new Dictionary<string, baseLocalMessage>();
    }

    /// <summary>
    /// The message stored under the key. A key with no text gives an empty message that carries
    /// the key, so the row still has a message to edit and write back.
    /// </summary>
    public baseLocalMessage GetMessage(string inKey)
    {
        baseLocalMessage message;
        if (inKey != null && _datas.TryGetValue(inKey, out message) && message != null)
            return message;
        return new baseLocalMessage { ItsKey = inKey };
    }
}
