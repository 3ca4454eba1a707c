/// <summary>
/// Analytics actions of the Battle event category (BattlePrepareHelper.GALogBattle); only the
/// names are sent.
/// </summary>
public enum eBattleAction
{
    AdviceItem = 0,
    FriendPet = 1,
    FriendEquip = 2,
    UsingItem = 3,
    AdventurePet = 4,
    UsingEquip = 5,
    PveLeader = 6,
}
