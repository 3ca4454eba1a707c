/// <summary>
/// What a story stage shows as its reward on the stage map (baseEvent.ActivityReward).
/// </summary>
public enum ActivityRewardImage
{
    /// <summary>No special image: the map shows the gift of the stage's final event.</summary>
    None = 0,
    /// <summary>A character, shown as a chest until the stage's mark mission is done.</summary>
    Character = 1,
}
