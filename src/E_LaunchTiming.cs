/// <summary>
/// When an AI launch condition is checked.
/// </summary>
public enum E_LaunchTiming
{
    None = 0,
    WaveStart = 1,
    BossWaveStart = 2,
}
