using System.Collections.Generic;

/// <summary>
/// One recipe of the recipe tree: a skill-tree node (Info), the item its mix makes, the recipes it
/// needs first (Parents) and its row in the tree (HierarchyLevel, 0 for a recipe without
/// prerequisites).
/// </summary>
public class RecipeData
{
    public baseSkilltree Info;
    public baseItem ItemData;
    public int HierarchyLevel;
    public List<RecipeData> Parents = new List<RecipeData>();

    public RecipeData(baseSkilltree inInfo)
    {
        Info = inInfo;
        baseMix mix = ManagerData.GameData.GetMix(inInfo.MixId);
        ItemData = (mix == null ? null : ManagerData.GameData.GetItem(mix.ItemId)) ?? new baseItem();
    }

    /// <summary>Creative points the recipe costs.</summary>
    public int Cp { get { return Info.Cp; } }

    /// <summary>A recipe is learned once the player holds its mix.</summary>
    public bool Learned { get { return ManagerSave.Flags.IsMixExist(Info.MixId); } }

    /// <summary>
    /// True when every prerequisite recipe is learned and the event the recipe asks for (if any)
    /// is done.
    /// </summary>
    public bool CheckCanLearn()
    {
        foreach (RecipeData parent in Parents)
        {
            if (!parent.Learned)
                return false;
        }
        return Info.RequestEventID <= 0 || Util.EventHelper.CheckEventHasDone(Info.RequestEventID);
    }
}
