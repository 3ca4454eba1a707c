using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 掃蕩回應 (battle/sweep): stamina after the cost, the sweep counter and its reset time, the coin and the reward.
	/// </summary>
	[Serializable]
	public class ResponseSweepData
	{
		public int biscuit;
		/// <summary>
		/// Milliseconds since 1970 of the next stamina point.
		/// </summary>
		public long biscuit_time;
		public DateTime battle_sweep_time;
		public int battle_sweep_count;
		public int coin;
		public RewardData reward;
	}
}
