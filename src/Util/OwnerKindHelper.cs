namespace Util
{
    /// <summary>
    /// Display names of owner kinds, from the message table ("OwnerKind_&lt;number&gt;").
    /// </summary>
    public static class OwnerKindHelper
    {
        /// <summary>
        /// The name of the currency a price is paid in: the owner kind of the same currency.
        /// </summary>
        public static string GetCostKindName(E_CostKind inKind)
        {
            E_OwnerKind ownerKind;
            switch (inKind)
            {
                case E_CostKind.Coin:
                    ownerKind = E_OwnerKind.Coin;
                    break;
                case E_CostKind.Crystal:
                    ownerKind = E_OwnerKind.Crystal;
                    break;
                case E_CostKind.FriendCoin:
                    ownerKind = E_OwnerKind.FriendCoin;
                    break;
                default:
                    ownerKind = E_OwnerKind.None;
                    break;
            }
            return LocalizeManager.Instance.GetMessage("OwnerKind_" + (int)ownerKind);
        }
    }
}
