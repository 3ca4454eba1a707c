/// <summary>
/// Analytics event categories; only the names are sent.
/// </summary>
public enum eTrackerEvent
{
    SignIn = 0,
    Battle = 1,
    Event = 2,
    PVP = 3,
    Gacha = 4,
    Shop = 5,
    ShopCrystal = 6,
    Iap = 7,
    Mail = 8,
    Friend = 9,
    Guild = 10,
    Pet = 11,
    Cosplay = 12,
    Decoration = 13,
    DoRecipeLearn = 14,
    FatProgram = 15,
    CBSpecial = 16,
    SerailExange = 17,
    SpecialExchange = 18,
    TimerReward = 19,
    UseTicket = 20,
}
