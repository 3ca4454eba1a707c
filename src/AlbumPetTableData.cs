/*
 * Loads the AlbumPetTableData table once through a lazily built TableDataSource keyed by Id, then
 * answers lookups by Id and queries on CharacterId. Init must run before any read, because
 * DataSource logs an error whenever it is read while ForceInitialized is still false.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

public class AlbumPetTableData
{
    public int Id;
    public int CharacterId;

//*************************************
#region DataSource

    protected static TableDataSource<AlbumPetTableData> _dataSource;

    public static TableDataSource<AlbumPetTableData> DataSource
    {
        get
        {
            if (!ForceInitialized) {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            if (_dataSource == null) {
                _dataSource = new TableDataSource<AlbumPetTableData>("AlbumPetTableData", GetKey);
            }
            return _dataSource;
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        // Sets the flag first so that the getter below does not log, then reads DataSource only to
        // force the table to be built now.
        TableDataSource<AlbumPetTableData> test = DataSource;
    }

    public static string GetKey(AlbumPetTableData inData)
    {
        // Keys are the Id as text, so Id 5 becomes "5", which is the string GetTableData expects.
        return inData.Id.ToString();
    }

    public static AlbumPetTableData GetTableData(string inId)
    {
        AlbumPetTableData val;
        DataSource.DataMaps.TryGetValue(inId.ToString(), out val);
        return val;
    }

    public static bool Exists(int inCharacterId)
    {
        return DataSource.Datas.Exists(x => x.CharacterId == inCharacterId);
    }

    public static List<int> GetIdList()
    {
        List<int> ids = new List<int>();
        // Collects CharacterId values, not Ids. Rows with CharacterId 0 are skipped and duplicate
        // character ids are kept.
        foreach (KeyValuePair<string, AlbumPetTableData> kvp in DataSource.DataMaps) {
            if(kvp.Value.CharacterId != 0){
                ids.Add(kvp.Value.CharacterId);
            }
        }
        return ids;
    }

#endregion
}
