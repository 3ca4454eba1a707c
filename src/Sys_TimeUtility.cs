using UnityEngine;

/// <summary>
/// The battle's own clock: GameBattleMode.SetTimeScale sets TimeScale (1 normal, 2 double speed)
/// without touching the engine's Time.timeScale, and the battle systems step by DeltaTime.
/// </summary>
public static class Sys_TimeUtility
{
    public static float TimeScale = 1f;

    /// <summary>The frame's time on the battle clock.</summary>
    public static float DeltaTime { get { return Time.deltaTime * TimeScale; } }
}
