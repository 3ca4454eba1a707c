namespace DataTable
{
    /// <summary>
    /// One day of the daily login reward as a tile shows it: the day (zero-based), the gift, and
    /// whether it is today's, tomorrow's and already claimed.
    /// </summary>
    public class DailyRewardData
    {
        public int DailyIndex;
        public baseGift rewarddata;
        public bool bToday;
        public bool bTomorrowday;
        public bool bGot;
    }
}
