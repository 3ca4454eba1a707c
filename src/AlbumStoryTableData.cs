/*
 * Holds album story rows loaded lazily from the AlbumStoryTableData table, keyed by Id, and turns
 * each row's semicolon-separated StoryList into a list of integers. Init must run before
 * DataSource is read, or the getter logs an error.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;

public class AlbumStoryTableData
{
    public int Id;
    public string StoryList;

	//*************************************
	#region DataSource
	
	protected static TableDataSource<AlbumStoryTableData> _dataSource;

	public static TableDataSource<AlbumStoryTableData> DataSource
	{
		get
		{	
			if (!ForceInitialized) {
				Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");	
			}
			if ( _dataSource == null ) {
				_dataSource = new TableDataSource<AlbumStoryTableData>( "AlbumStoryTableData", GetKey );
			}
			return _dataSource;
		}
	}

	public static bool ForceInitialized { get; protected set; }
	
	public static void Init() 
	{ 
		ForceInitialized = true;
		// Reading DataSource after the flag is set builds the table without the error log.
		TableDataSource<AlbumStoryTableData> test = DataSource;
	}
	
	public static string GetKey( AlbumStoryTableData inData )
	{ 
		return inData.Id.ToString(); 
	}
	#endregion

	//---------------------------------------
	// 功能
	//---------------------------------------
	public static AlbumStoryTableData GetTableData( string inId )
	{
		AlbumStoryTableData val;
		DataSource.DataMaps.TryGetValue(inId.ToString(), out val);
		return val;
	}
    #region 系統流程 get table data

    public List<int> StoryIdList
    {
        get
        {
            List<int> idList = new List<int>();
            // For example, "3;7;12" gives [3, 7, 12]. A null StoryList throws, and an empty or
            // non-numeric segment, such as one left by a trailing ';', makes int.Parse throw
            // FormatException. A new list is built on every read.
            string[] strList = StoryList.Split(';');
            for (int i = 0; i < strList.Length; ++i)
            {
                idList.Add(int.Parse(strList[i]));
            }
            return idList;
        }
    }

    #endregion
}
