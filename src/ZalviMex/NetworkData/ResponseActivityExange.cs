using System;
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 活動兌換回應 (activity/exchangeItem): the reward and the tickets after the cost.
	/// </summary>
	[Serializable]
	public class ResponseActivityExange
	{
		public RewardData reward;
		public List<TicketData> ticket;
	}
}
