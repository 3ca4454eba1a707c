/*
 * Holds guild item rows, loaded through Util.TableDataSource and keyed by Id. Rows are looked up
 * by id string, the whole list is exposed as DonateMap, and eCostType casts CostType to
 * E_CostKind. Init must run before any of these reads.
 */
using System.Collections.Generic;

public class GuildItemTableData
{
	protected static Util.TableDataSource<GuildItemTableData> _dataSource;

	public int Id;
	public int CostType;
	public int CostCount;
	public int Exp;
	public string ImageShopName;
	
	public static Util.TableDataSource<GuildItemTableData> DataSource
	{
		get
		{
			if (!ForceInitialized)
				UnityEngine.Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
			return _dataSource ?? (_dataSource = new Util.TableDataSource<GuildItemTableData>("GuildItemTableData", GetKey));
		}
	}

	public static bool ForceInitialized { get; protected set;}
	public static void Init()
	{
		ForceInitialized = true;
		var dataSource = DataSource;
	}

	public static string GetKey(GuildItemTableData inData)
	{
		return inData.Id.ToString();
	}
	public static GuildItemTableData GetTableData(string inId)
	{
		GuildItemTableData result;
		// Returns null for an unknown id.
		DataSource.DataMaps.TryGetValue(inId.ToString(), out result);
		return result;
	}

	public static List<GuildItemTableData> DonateMap
	{
		// Reads the backing field directly, not DataSource, so it depends on Init or an earlier
		// DataSource read having created the source.
		get { return _dataSource.Datas; }
	}
	
	public E_CostKind eCostType {
		get {
			// A plain cast, so any int converts, including values that E_CostKind does not define.
			return (E_CostKind)CostType;
		}
	}
	
}
