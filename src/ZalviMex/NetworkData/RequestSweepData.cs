using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 掃蕩請求 (battle/sweep)
	/// </summary>
	[Serializable]
	public class RequestSweepData
	{
		/// <summary>
		/// 關卡ID
		/// </summary>
		public int battleid;
		/// <summary>
		/// 難度
		/// </summary>
		public int type;
	}
}
