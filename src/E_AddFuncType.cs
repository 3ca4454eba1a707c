/// <summary>
/// The little games an add-on item opens. AddFunc.Type 1 is value 0, and
/// LittleGamePanel.LittleGames is indexed by this number.
/// </summary>
public enum E_AddFuncType
{
    Tangle = 0,
    ScreamDuck = 1,
    PropertyRoller = 2,
    HealingChich = 3,
}
