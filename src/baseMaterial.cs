using System;

/// <summary>
/// One material of the Materials table.
/// </summary>
[Serializable]
public class baseMaterial
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;

    public int ID;
    public int Star;
    public string IconID = string.Empty;

    /// <summary>
    /// The key is built from ID, e.g. ID 101 gives "101_Name"; LocalizeName is a separate field.
    /// </summary>
    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    /// <summary>
    /// A missing localised message gives an empty name.
    /// </summary>
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
}
