/// <summary>
/// Game systems that the SystemSwitch table can lock; the number is the row Id.
/// </summary>
public enum eSystemSwitchType
{
    FragmentSystem = 1,
    Cosplay = 2,
    DailyBonus = 3,
    Announce = 4,
    GiftPet = 5,
    GiftCosplay = 6,
    ToyPlace = 7,
    FacebookShare = 8,
    SpecialExchange = 9,
    EventLockFriendMsg = 10,
    EditorTeam = 11,
    RecipeItem = 12,
    MixItem = 13,
    ActivityQuest = 14,
    MainQuest = 15,
    TunTownMap = 16,
    Album = 17,
    ShopCosplay = 18,
    ShopCharacter = 19,
    ShopCoinPackage = 20,
    ShopCrystalPackage = 21,
    ShopCrystal = 22,
    PvP = 23,
    Gacha = 24,
}
