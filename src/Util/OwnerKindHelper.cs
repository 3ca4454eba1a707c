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

        /// <summary>
        /// The name of the thing of that kind and id (a character, an item...); for a kind without
        /// table rows, such as a currency, the name of the kind.
        /// </summary>
        public static string GetKindName(E_OwnerKind inKind, int inId)
        {
            string name = new baseGift { GiftKind = inKind, GiftID = inId }.GetGiftName();
            return string.IsNullOrEmpty(name) ? LocalizeManager.Instance.GetMessage("OwnerKind_" + (int)inKind) : name;
        }

        /// <summary>
        /// The description of the thing of that kind and id; the name where the table has no
        /// description.
        /// </summary>
        public static string GetKindDesc(E_OwnerKind inKind, int inId)
        {
            switch (inKind)
            {
                case E_OwnerKind.Equip:
                    {
                        baseEquip equip = ManagerData.GameData.GetEquip(inId);
                        if (equip != null)
                            return equip.Description;
                    }
                    break;
                case E_OwnerKind.Item:
                    {
                        baseItem item = ManagerData.GameData.GetItem(inId);
                        if (item != null)
                            return item.Description;
                    }
                    break;
                case E_OwnerKind.Material:
                    {
                        baseMaterial material = ManagerData.GameData.GetMaterial(inId);
                        if (material != null)
                            return material.Description;
                    }
                    break;
                case E_OwnerKind.ShopItem:
                    {
                        baseShopItem shopItem = ManagerData.GameData.GetShopItem(inId);
                        if (shopItem.ID != 0)
                            return shopItem.Description;
                    }
                    break;
            }
            return GetKindName(inKind, inId);
        }
    }
}
