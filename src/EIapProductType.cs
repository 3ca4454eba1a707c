/// <summary>
/// Kind of an in-app product in the shop: crystals, a package, a monthly card (shop or home) or a coupon.
/// </summary>
public enum EIapProductType
{
    Crystal = 0,
    Package = 1,
    Monthly = 2,
    HomeMonthly = 3,
    Coupon = 4,
}
