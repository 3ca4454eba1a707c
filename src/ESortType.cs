/// <summary>
/// Which list a sort choice belongs to; the name is the PlayerPrefs key of the choice.
/// </summary>
public enum ESortType
{
    SortCharacter = 0,
    SortEquip = 1,
    SortUpgradeEquips = 2,
    SortItem = 3,
    SortMaterial = 4,
    SortShopItem = 5,
    SortFriend = 6,
    SortCharcterFragment = 7,
    SortGuildMember = 8,
    SortTicket = 9,
    SortItemPrepare = 10,
}
