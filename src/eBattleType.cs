/// <summary>
/// The kind of battle GameBattleMode runs; it picks the battle state (PveBattleState or
/// PvpBattleState) that feeds the level and sends the result.
/// </summary>
public enum eBattleType
{
    PVE = 0,
    PVP = 1,
    Raid = 2,
}
