namespace Iap
{
    /// <summary>
    /// Steps of a purchase, logged to analytics as "platform:action".
    /// </summary>
    public enum eIapAction
    {
        IapBuy,
        IapBuyStoreSuccess,
        IapBuyStoreFailed,
        IapBuyStoreException,
        IapBuyVerifySuccess,
        IapBuyVerifyFailed,
    }
}
