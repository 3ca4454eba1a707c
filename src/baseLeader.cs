using System;

/// <summary>
/// One leader skill of the LeaderSkill table; rows are in eLeaderSkill order.
/// </summary>
[Serializable]
public class baseLeader
{
    public baseLocalMessage LocalizeDescription;
    public baseLocalMessage LocalizeHintText;

    /// <summary>Effect prefab played for the leader skill.</summary>
    public string PrefabName = string.Empty;
    public ZalviMex.eEffectSpawnPos eSpawnPos;
    /// <summary>Shows the hint text when the battle starts.</summary>
    public bool StartShowHint;

    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
    public string HintText { get { return LocalizeHintText == null ? string.Empty : LocalizeHintText.GetMessage(); } }
}
