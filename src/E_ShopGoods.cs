/// <summary>
/// Kind of a shop goods entry.
/// </summary>
public enum E_ShopGoods
{
    None = 0,
}
