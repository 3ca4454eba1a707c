using System.Collections.Generic;
using UnityEngine;
using Util;

/// <summary>
/// The enemies the album lists, by character id.
/// </summary>
public class AlbumEnemyTableData
{
    public int Id;
    public int CharacterId;

    protected static TableDataSource<AlbumEnemyTableData> _dataSource;

    public static TableDataSource<AlbumEnemyTableData> DataSource
    {
        get
        {
            // Reading before Init logs this error on every access, but the source is still built
            // on demand below.
            if (!ForceInitialized) {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            if (_dataSource == null) {
                _dataSource = new TableDataSource<AlbumEnemyTableData>("AlbumEnemyTableData", GetKey);
            }
            return _dataSource;
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        // Reading the property is what builds the source; ForceInitialized is set first so this
        // read does not log the error.
        TableDataSource<AlbumEnemyTableData> test = DataSource;
    }

    public static string GetKey(AlbumEnemyTableData inData)
    {
        // The key is Id as a decimal string, e.g. Id 12 gives "12".
        return inData.Id.ToString();
    }

    /// <summary>
    /// The character id of every row, skipping rows whose CharacterId is 0.
    /// </summary>
    public static List<int> GetIdList()
    {
        List<int> ids = new List<int>();
        foreach (AlbumEnemyTableData data in DataSource.Datas) {
            // Rows with CharacterId 0 are left out; duplicate ids are kept, in the order of Datas.
            if (data.CharacterId != 0) {
                ids.Add(data.CharacterId);
            }
        }
        return ids;
    }
}
