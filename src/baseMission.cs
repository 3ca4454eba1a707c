using System;

/// <summary>
/// One mission of the Missions table: what a mix mission asks for and the scenery shown while it
/// runs.
/// </summary>
[Serializable]
public class baseMission
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;

    public int ID;
    /// <summary>Kind of mission (ManagerData.GetMissionByKind).</summary>
    public int Specialty;
    public int MissionRequestCount;
    public string IconID = string.Empty;
    public string SceneryID = string.Empty;
    public string ProcessingSceneryID = string.Empty;

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
}
