/// <summary>
/// Kind of a shop item (ShopItems table).
/// </summary>
public enum E_ShopItem
{
    None = 0,
}
