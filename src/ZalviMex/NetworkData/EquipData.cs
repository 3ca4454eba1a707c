using System;
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{

/// <summary>
/// 所擁有的裝備結構
/// </summary>
[Serializable]
public class EquipData
{
	/// <summary>
	/// Owned equipment instance. equip_uuid identifies the copy and equip_id the type.
	/// </summary>
	public int equip_id;
	public int equip_level;
	public string equip_uuid;
	public int equip_characterid;
	public int equip_hp_force;
	public int equip_atk_force;
	public int equip_def_force;
	public int equip_exp;
	public int equip_allexp;
	public int quality;//裝備品質
	public int prop;//屬性
	public string createtime;//創建時間
}

/// <summary>
/// 出售裝備請求
/// </summary>
[Serializable]
public class RequestEquipSell
{
	/// <summary>
	/// 類別 0:裝備 1:角色
	/// </summary>
	public int kind;
	/// <summary>
	/// 要販賣的的UUID清單
	/// </summary>
	public List<string> list;
}

/// <summary>
/// 出售結果
/// </summary>
[Serializable]
public class ResponseEquipSell
{
	/// <summary>
	/// 玩家所擁有的幻想結晶
	/// </summary>
	public int coin;
	/// <summary>
	/// 有出售到的裝備
	/// </summary>
	public List<string> list;

	/// <summary>
	/// Not serialized by JsonUtility because it is a property. Callers set it from the old and new
	/// coin balance.
	/// </summary>
	public int CoinDiff
	{
		get;
		set;
	}
}
}
