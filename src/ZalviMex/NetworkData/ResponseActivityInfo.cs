using System;
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 活動兌換資訊回應 (activity/getExchangeInfo): the exchanges left per activity.
	/// </summary>
	[Serializable]
	public class ResponseActivityInfo
	{
		public List<ActivityAvaliable> info;
	}
}
