using System.Collections.Generic;

/// <summary>
/// The items the team takes into a battle (BaseBattleState.GetInitItem, handed to
/// UIItemController.SetItem): Item[i] goes into slot i with Count[i] uses.
/// </summary>
public class InitBattleItemData
{
    public List<unitItem> Item = new List<unitItem>();

    public List<int> Count = new List<int>();
}
