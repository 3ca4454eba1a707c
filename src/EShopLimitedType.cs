/// <summary>
/// Purchase limit period of a shop product.
/// </summary>
public enum EShopLimitedType
{
    None = 0,
    Day = 1,
}
