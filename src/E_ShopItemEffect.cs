/// <summary>
/// Effect of a shop item.
/// </summary>
public enum E_ShopItemEffect
{
    None = 0,
    ExpRate = 1,
}
