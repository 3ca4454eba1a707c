/*
 * Request and response for a gacha draw; CostKind exposes the response's cost_type as E_CostKind.
 */
using System;

namespace ZalviMex.NetworkData
{
	// 招募活動開啟請求
	[Serializable]
	public class RequestDoGacha
	{
		public int id;// 招募ID
		public int action;// 招募動作
	}

	[Serializable]
	public class ResponseDoGacha
	{
		public TicketData ticket;// 招募券
		public RewardData reward;// 獲得道具
		public int cost_type;// 消耗類型
		public int cost_coin;// 消耗結晶石
		public E_CostKind CostKind
		{
			get { return (E_CostKind)cost_type; }
		}

	}
}
