/// <summary>
/// Older names of battle values, kept for the screens that still use them.
/// </summary>
public static class ActionEnum
{
    /// <summary>
    /// The battle states of the screens; they name the battle types of GameBattleMode.BattleType
    /// (a player's own battle is the PVE battle), so a screen can compare BattleType with them.
    /// </summary>
    public static class E_BattleState
    {
        public const eBattleType BATTLE_PLAYER = eBattleType.PVE;
    }
}
