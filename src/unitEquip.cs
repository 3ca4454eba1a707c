/// <summary>
/// An equipment the player owns (or one shown as a reward).
/// </summary>
public class unitEquip
{
    /// <summary>The equipment's id in the Equips table; 0 when no equipment is set.</summary>
    public int DataID;
}
