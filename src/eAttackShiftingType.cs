/// <summary>
/// How an attacker shifts while it attacks.
/// </summary>
public enum eAttackShiftingType
{
    None = 0,
}
