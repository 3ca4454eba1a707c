/// <summary>
/// The "type" of a Battle_SetWave request. Without a type (GameBattleMode's save of the wave
/// reached) the server keeps the battle; NexStage gives the cached battle up, so the player goes on
/// without it.
/// </summary>
public enum eBattleWaveType
{
    NexStage = 1,
}
