namespace Iap
{
    /// <summary>
    /// The store the Android build buys through (IapSetting).
    /// </summary>
    public enum EAndroidIapType
    {
        Google = 0,
        GD = 1,
        Mol = 2,
    }
}
