using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 活動兌換請求 (activity/exchangeItem)
	/// </summary>
	[Serializable]
	public class RequestActivity
	{
		/// <summary>
		/// 活動ID
		/// </summary>
		public int activity_id;
		/// <summary>
		/// 兌換項目索引
		/// </summary>
		public int index;
		/// <summary>
		/// 兌換數量
		/// </summary>
		public int amount;
	}
}
