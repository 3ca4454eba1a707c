using UnityEngine;

using Util;

public class EventLockerTableData
{
	protected static TableDataSource<EventLockerTableData> _dataSource;

	public static TableDataSource<EventLockerTableData> DataSource { get {
			if (!ForceInitialized)
			{
				Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
			}

			return _dataSource ?? (_dataSource = new TableDataSource<EventLockerTableData>("EventLockerTableData", GetKey));
		} }

	public static bool ForceInitialized { get; protected set; }

	public static void Init()
	{
		ForceInitialized = true;
		TableDataSource<EventLockerTableData> init = DataSource;
	}

	public static string GetKey(EventLockerTableData inData)
	{
		return inData.Id;
	}
	public static EventLockerTableData GetTableData(string inId)
	{
		EventLockerTableData data;
		DataSource.DataMaps.TryGetValue(inId.ToString(), out data);
		return data;
	}

	public static int GetEventId(string inKey)
	{
		EventLockerTableData data = GetTableData(inKey);
		if (data == null)
			return 0;
				
		return data.EventId;
	}

	public string Id;
	public int EventId;
	public string Desc;
}
