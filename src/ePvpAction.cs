/// <summary>
/// Analytics action names of the PvP team logs.
/// </summary>
public enum ePvpAction
{
    PvpLeader = 0,
    PvpMemeber = 1,
    PvpEquip = 2,
}
