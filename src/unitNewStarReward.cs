using System;
using System.Collections.Generic;

/// <summary>
/// One row of the NewStarReward table: the reward for gathering StarCount stars in a chapter.
/// </summary>
[Serializable]
public class unitNewStarReward
{
    public int ID;
    public int ChapterIndex;
    public int StarCount;

    /// <summary>The gifts of the reward at each difficulty.</summary>
    public List<baseGift> EasyReward = new List<baseGift>();
    public List<baseGift> HardReward = new List<baseGift>();
    public List<baseGift> ExtremeReward = new List<baseGift>();

    public List<baseGift> GetReward(eBattleDifficulty inType)
    {
        switch (inType)
        {
            case eBattleDifficulty.Hard:
                return HardReward;
            case eBattleDifficulty.Extreme:
                return ExtremeReward;
            default:
                return EasyReward;
        }
    }
}
