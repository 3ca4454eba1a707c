using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// One JSON table (the *TableData classes): read once, when the source is made, from
    /// Resources/Tables/&lt;name&gt; as {"Datas":[row, ...]}, and kept as a list and as a map by the
    /// row key. The rows are plain classes, so they are parsed with LitJson (public fields, no
    /// [Serializable] needed). A missing table gives no rows. The loaded callback runs once the
    /// rows are in place, also when there are none.
    /// </summary>
    public class TableDataSource<T>
    {
        public const string TablePath = "Tables/";

        public List<T> Datas;

        /// <summary>
        /// Rows by key; a repeated key keeps the last row.
        /// </summary>
        public Dictionary<string, T> DataMaps;

        public TableDataSource(string inTableName, Func<T, string> inGetKey, Action<TableDataSource<T>> inOnLoaded = null)
        {
            Datas = ReadRows(inTableName);

            DataMaps = new Dictionary<string, T>();
            foreach (T row in Datas)
                DataMaps[inGetKey(row)] = row;

            if (inOnLoaded != null)
                inOnLoaded(this);
        }

        private static List<T> ReadRows(string inTableName)
        {
            TextAsset asset = Resources.Load<TextAsset>(TablePath + inTableName);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                Debug.LogWarning("Table not found: " + TablePath + inTableName);
                return new List<T>();
            }

            ListData<T> table = JsonMapper.ToObject<ListData<T>>(asset.text);
            return table != null && table.Datas != null ? table.Datas : new List<T>();
        }
    }
}
