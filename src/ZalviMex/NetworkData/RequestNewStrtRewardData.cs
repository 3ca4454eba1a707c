using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 領取星數獎勵請求 (battle/getNewStarReward)
	/// </summary>
	[Serializable]
	public class RequestNewStrtRewardData
	{
		/// <summary>
		/// 星數獎勵ID
		/// </summary>
		public int id;
		/// <summary>
		/// 難度
		/// </summary>
		public int type;
	}
}
