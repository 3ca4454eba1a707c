/// <summary>
/// Sale badge of a shop product.
/// </summary>
public enum EShopOnSaleType
{
    None = 0,
}
