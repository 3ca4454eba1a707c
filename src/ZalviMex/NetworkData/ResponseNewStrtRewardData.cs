using System;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 領取星數獎勵回應 (battle/getNewStarReward)
	/// </summary>
	[Serializable]
	public class ResponseNewStrtRewardData
	{
		public RewardData reward;
	}
}
