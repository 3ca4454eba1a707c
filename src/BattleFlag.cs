/// <summary>
/// The stars the player won in a battle at one difficulty (ManagerSave.Flags.BattleFlags).
/// </summary>
public class BattleFlag
{
    public const int StarCount = 3;

    public int BattleID;
    public eBattleDifficulty Difficulty;
    /// <summary>Which of the battle's stars were won.</summary>
    public bool[] BattleStarArray;

    /// <summary>No star won yet.</summary>
    public void Init()
    {
        BattleStarArray = new bool[StarCount];
    }

    /// <summary>A copy of BattleStarArray as a list (empty when not set).</summary>
    public System.Collections.Generic.List<bool> BattleStarList
    {
        get { return BattleStarArray == null ? new System.Collections.Generic.List<bool>() : new System.Collections.Generic.List<bool>(BattleStarArray); }
    }

    public bool IsFullStar
    {
        get { return BattleStarArray != null && System.Array.TrueForAll(BattleStarArray, x => x); }
    }
}
