namespace Iap
{
    /// <summary>
    /// Store an IAP agent buys through; sent to the server as a number (platform).
    /// </summary>
    public enum EIapPlatform
    {
        None = 0,
        Apple = 1,
        Google = 2,
        Mol = 3,
        MyCard = 4,
        GDTW = 5,
        GDHK = 6,
    }
}
