/// <summary>
/// Pet actions: analytics action names, and the number sent with the "PetEventFlag" event.
/// </summary>
public enum ePetAction
{
    None = 0,
    DoWalk = 1,
    WalkReward = 2,
    DoFeed = 3,
    FeedReward = 4,
    DoAward = 5,
    AwardReward = 6,
    GetAwardExp = 7,
    GetAwardMood = 8,
    GetWalkExp = 9,
    GetWalkMood = 10,
    GetFeedExp = 11,
    GetFeedMood = 12,
    ToyRecharge = 13,
    ToyCollect = 14,
    GetToyCoin = 15,
    GetToyFeed = 16,
    GetToyAward = 17,
    ToyPlace = 18,
    ToyRemove = 19,
}
