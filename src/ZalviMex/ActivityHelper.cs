/*
 * Returns the exchange-type activities that are enabled and whose time window contains the current
 * time from DateTimeHelper.DateTimeNow.
 */
using System.Collections.Generic;

namespace ZalviMex
{
	public class ActivityHelper
	{
		/// <summary> 在現在日期，且可進行交換，回傳限時活動清單。</summary>
		public static List<unitActivity> GetExchangeActivity()
		{
			List<unitActivity> result = new List<unitActivity>();

			List<unitActivity> activityList = ManagerData.GameData.GetActivityExangeType();

			for (int i = 0; i < activityList.Count; i++)
			{
				unitActivity data = activityList[i];
				// Both ends of the window are inclusive, so an activity is still listed at exactly
				// its end time.
				if (data.Enable
					&& data.GetStartTime() <= Util.DateTimeHelper.DateTimeNow
					&& data.GetEndDateTime() >= Util.DateTimeHelper.DateTimeNow)
				{
					result.Add(data);
				}
			}

			return result;
		}
	}
}
