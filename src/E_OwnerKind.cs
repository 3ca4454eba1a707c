/// <summary>
/// Kind of a thing the player can own or receive. The number is what the server sends (reward info
/// [kind, id, count, ...], DestroyData.kind) and what the "OwnerKind_&lt;n&gt;" message keys use: 0
/// character, 1 equipment, 2 item (see NetworkError), 5 coin (ConnectBattle.Sweep's coin entry).
/// </summary>
public enum E_OwnerKind
{
    None = -1,
    Character = 0,
    Equip = 1,
    /// <summary>Also the kind of a gift saved without GiftKind.</summary>
    Item = 2,
    Material = 3,
    Crystal = 4,
    Coin = 5,
    CreativePoint = 6,
    Biscuit = 7,
    FriendCoin = 8,
    ShopItem = 9,
    MixList = 10,
    Exp = 11,
    Ticket = 12,
    Cosplay = 13,
    CharacterFragment = 14,
}
