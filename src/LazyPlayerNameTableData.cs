/*
 * Loads the LazyPlayerNameTableData table on first access to DataSource and, through its parse
 * callback, fills two static pools of first and last name parts that GetRandomName combines. Init
 * is meant to run before anything reads DataSource; otherwise the getter logs an error, though it
 * still builds the source.
 */
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using Util;

public class LazyPlayerNameTableData
{
    /// <summary>
    /// Created lazily by the DataSource getter and then kept; GetKey is passed in as the function
    /// that turns a row into its key.
    /// </summary>
    protected static TableDataSource<LazyPlayerNameTableData> _dataSource;
    protected static List<string> FirstNameList;
    protected static List<string> LastNameList;

    public int Id;
    public string First;
    public string Last;

    public static TableDataSource<LazyPlayerNameTableData> DataSource
    {
        get
        {
            if (false == ForceInitialized)
            {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            // The parse callback rebuilds both name pools from the rows the source delivers.
            return _dataSource ?? (_dataSource = new TableDataSource<LazyPlayerNameTableData>("LazyPlayerNameTableData", GetKey, inData =>
            {
                Parser(inData.Datas);
            }));
        }
    }


    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        // Set before touching DataSource so the getter does not log its error; reading into temp
        // only forces the source to be created.
        ForceInitialized = true;
        var temp = DataSource;
    }

    protected static void Parser(List<LazyPlayerNameTableData> inDatas)
    {
        FirstNameList = GetFirstList(inDatas);
        LastNameList = GetLastList(inDatas);
    }

    public static string GetKey(LazyPlayerNameTableData inData)
    {
        return inData.Id.ToString();
    }

    public static LazyPlayerNameTableData GetTableData(string inId)
    {
        LazyPlayerNameTableData data;
        // A missing id leaves data null, so callers get null rather than an exception.
        DataSource.DataMaps.TryGetValue(inId.ToString(), out data);
        return data;
    }

    public static List<string> GetFirstList(List<LazyPlayerNameTableData> inData)
    {
        var list = new List<string>();
        foreach (var item in inData)
        {
            // Rows with an empty first part are skipped, so the pool can be shorter than the
            // table.
            if (string.IsNullOrEmpty(item.First))
            {
                continue;
            }
            list.Add(item.First);
        }
        return list;
    }

    public static List<string> GetLastList(List<LazyPlayerNameTableData> inData)
    {
        var list = new List<string>();
        foreach (var item in inData)
        {
            if (string.IsNullOrEmpty(item.Last))
            {
                continue;
            }
            list.Add(item.Last);
        }
        return list;
    }

    public static string GetRandomName()
    {
        // Random.Range with int bounds excludes the maximum, so indices stay in range. Both pools
        // must already be parsed and non-empty, because an empty list yields index 0 and the
        // lookup then throws.
        var firstIdx = UnityEngine.Random.Range(0, FirstNameList.Count);
        var lastIdx = UnityEngine.Random.Range(0, LastNameList.Count);
        var firstName = FirstNameList[firstIdx];
        var lastName = LastNameList[lastIdx];
        // Parts are joined with no separator, e.g. "Li" and "Wei" give "LiWei".
        return string.Format("{0}{1}", firstName, lastName);
    }
}
