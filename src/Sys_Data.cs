using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The older system data tables, read as JSON trees: Resources/data/&lt;E_Data name&gt; holds an
/// array of rows, each with an "id". A table is read once, on first use.
/// </summary>
public class Sys_Data
{
    public const string DataPath = "data/";

    private static readonly Dictionary<E_Data, JSONObject> _tables = new Dictionary<E_Data, JSONObject>();

    /// <summary>
    /// The row whose "id" (a string or a number) equals inId, or null when there is none.
    /// </summary>
    public static JSONObject FindOneByID(E_Data inKind, string inId)
    {
        JSONObject table = GetTable(inKind);
        for (int i = 0; i < table.Count; i++)
        {
            JSONObject row = table[i];
            JSONObject id = row == null ? null : row["id"];
            if (id == null)
                continue;
            string idText = id.str ?? id.ToString();
            if (idText == inId)
                return row;
        }
        return null;
    }

    private static JSONObject GetTable(E_Data inKind)
    {
        JSONObject table;
        if (_tables.TryGetValue(inKind, out table))
            return table;

        TextAsset asset = Resources.Load<TextAsset>(DataPath + inKind);
        table = new JSONObject(asset == null ? null : asset.text);
        _tables[inKind] = table;
        return table;
    }
}
