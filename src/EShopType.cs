/// <summary>
/// Shop page a product belongs to (Shop table).
/// </summary>
public enum EShopType
{
    None = 0,
    Crystal = 1,
    Character = 2,
    Cosplay = 3,
    CoinPackage = 4,
    CrystalPackage = 5,
}
