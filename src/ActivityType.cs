/// <summary>
/// Kind of an activity row (Activity table, read as a number).
/// </summary>
public enum ActivityType
{
    TimerReward = 0,
    Battle = 1,
    ExchangeOne = 2,
    Limited = 3,
    FirstBuyBonus = 4,
    FirstBuyDouble = 5,
    AccumulationBuy = 6,
    ContinuousBuy = 7,
}
