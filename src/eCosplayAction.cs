/// <summary>
/// Analytics action names of the cosplay screens.
/// </summary>
public enum eCosplayAction
{
    UseSkin = 0,
    ShopPreview = 1,
}
