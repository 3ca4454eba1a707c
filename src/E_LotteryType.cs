/// <summary>
/// Kind of a gacha (Lottery table).
/// </summary>
public enum E_LotteryType
{
    MainLottery = 0,
}
