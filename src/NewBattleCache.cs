/// <summary>
/// The state of a battle in progress, kept by ManagerTempInfo so a battle can be resumed.
/// </summary>
public class NewBattleCache
{
}
