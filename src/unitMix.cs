/// <summary>
/// A mix the player has learnt, as the mix-level panel reads it: the Mix table id (sent with
/// /mixtable/upgrade), the level the player holds, and the skill of the item the mix makes,
/// whose text describes each level.
/// </summary>
public class unitMix
{
    public int ID;
    public int Level;
    public baseSkill Info;
}
