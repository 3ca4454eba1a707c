using UnityEngine;

using Util;

/// <summary>
/// The system switch table: one row per game system (Id is the eSystemSwitchType name) that can be
/// switched off; a system without a row is on.
/// </summary>
public class SystemSwitchTableData
{
	protected static TableDataSource<SystemSwitchTableData> _dataSource;

	public static TableDataSource<SystemSwitchTableData> DataSource { get {
			if (!ForceInitialized)
			{
				Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
			}

			return _dataSource ?? (_dataSource = new TableDataSource<SystemSwitchTableData>("SystemSwitchTableData", GetKey));
		} }

	public static bool ForceInitialized { get; protected set; }

	public static void Init()
	{
		ForceInitialized = true;
		TableDataSource<SystemSwitchTableData> init = DataSource;
	}

	public static string GetKey(SystemSwitchTableData inData)
	{
		return inData.Id;
	}

	public static SystemSwitchTableData GetTableData(eSystemSwitchType inType)
	{
		SystemSwitchTableData data;
		DataSource.DataMaps.TryGetValue(inType.ToString(), out data);
		return data;
	}

	/// <summary>
	/// True when the table switches the system off.
	/// </summary>
	public static bool IsSwitchOff(eSystemSwitchType inType)
	{
		SystemSwitchTableData data = GetTableData(inType);
		return data != null && !data.Open;
	}

	public string Id;
	public bool Open = true;
}
