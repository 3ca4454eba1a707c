using System;

/// <summary>
/// One equipment of the Equips table.
/// </summary>
[Serializable]
public class baseEquip
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;

    public int ID;
    public E_Property Property = E_Property.None;
    public int Star;
    /// <summary>The growth class of its stats; EquipNone for an equipment that does not grow.</summary>
    public E_GrowClass BaseGrow;
    public string IconID = string.Empty;
    public string PictureID = string.Empty;

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
}
