/// <summary>
/// The art a character is shown with: its spine module (the cosplay's when it wears one), icon and
/// profile picture.
/// </summary>
public class ArtSources
{
    /// <summary>
    /// The spine skeleton of a character and the skin it plays.
    /// </summary>
    public class BattleModule
    {
        public SkeletonDataAsset SData;
        public string SkinName;
        /// <summary>The skeleton asset's name, under ManagerInfo.SDataPath.</summary>
        public string SpineName;
    }

    public BattleModule Module;
    public string Icon;
    public string ProfilePic;
}
