using System;

/// <summary>
/// One map of the Map table: its names, music and the event that opens it (0 = always open).
/// </summary>
[Serializable]
public class baseMap
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyLocation = "{0}_Location";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeLocation;

    public int Id;
    public int EventId;
    public string MapMusic = string.Empty;

    public string KeyName { get { return string.Format(LocalizeKeyName, Id); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyLocation { get { return string.Format(LocalizeKeyLocation, Id); } }
    public string Location { get { return LocalizeLocation == null ? string.Empty : LocalizeLocation.GetMessage(); } }
}
