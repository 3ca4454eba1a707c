/// <summary>
/// Analytics and log action names of the shop.
/// </summary>
public enum eShopAction
{
    ShopBuy = 0,
    ShopCharacterView = 1,
    ShopGoodsView = 2,
    ShopPageView = 3,
    ItemSupplyReload = 4,
}
