using System;

/// <summary>
/// One recipe of the Mix table: the item it makes and what that uses up.
/// </summary>
[Serializable]
public class baseMix
{
    public const string LocalizeKeyName = "{0}_Name";

    public baseLocalMessage LocalizeName;

    public int ID;
    public int ItemId;
    /// <summary>The materials (or items) one mix uses up.</summary>
    public baseGift[] Formula = new baseGift[0];

    /// <summary>What the recipe gives: one of its item.</summary>
    public baseGift Gift { get { return new baseGift { GiftKind = E_OwnerKind.Item, GiftID = ItemId, GiftCount = 1 }; } }

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
}
