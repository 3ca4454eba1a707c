/*
 * Holds server records for owned items and crystal materials, plus the request and response for a
 * mix upgrade. That response lists the consumed Take entries, a cp value and the new MixData
 * level. Nothing here sets the CountDiff fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 所有物道具結構
	/// </summary>
	[Serializable]
	public class ItemData
	{
		public int item_id;// 類別編號
		public string item_uuid;// 道具UUID
		public int item_count;// 道具個數
		public int CountDiff;
	}

	[Serializable]
	public class RequestMixUpgrade
	{
		public int id;
	}

	[Serializable]
	public class ResponseMixUpgrade
	{
		public List<Take> take;
		public int cp;
		public MixData mixtable;
	}

	/// <summary>
	/// 結晶材料結構
	/// </summary>
	[Serializable]
	public class MaterialData
	{
		public int material_id;
		public string material_uuid;
		public int material_count;
		public int CountDiff;
	}

	/// <summary>
	/// 結晶物道具等級結構
	/// </summary>
	[Serializable]
	public class MixData
	{
		public int flags_mixtable_id;
		public int lv;
	}
}
