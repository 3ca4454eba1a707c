/// <summary>
/// Currency a price is paid in (the server's cost_type).
/// </summary>
public enum E_CostKind
{
    Coin = 0,
    Crystal = 1,
    FriendCoin = 2,
}
