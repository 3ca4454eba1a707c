/// <summary>
/// How an attacker moves to its target.
/// </summary>
public enum eAttackMovingType
{
    None = 0,
}
