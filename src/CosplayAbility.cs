using System;

/// <summary>
/// The stat bonuses a cosplay (skin) gives, in percent: 15 adds 15% of the base value.
/// </summary>
[Serializable]
public class CosplayAbility
{
    public int HpRate;
    public int AttackRate;
    public int DefenceRate;
}
