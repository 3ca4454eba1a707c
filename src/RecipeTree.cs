using System.Collections.Generic;
using UGui;
using UnityEngine;

/// <summary>
/// The recipe tree of one page: a row (made from PrefabLevel) per hierarchy level under LevelRoot,
/// each holding an icon (made from PrefabIcon) per recipe, and the icon in focus.
/// </summary>
public class RecipeTree : MonoBehaviour
{
    public RectTransform PrefabLevel;
    public RecipeIcon PrefabIcon;
    public GameObject LevelRoot;

    public List<RectTransform> HierarchyLevels = new List<RectTransform>();
    public List<RecipeIcon> TreeIcons = new List<RecipeIcon>();
    public RecipeIcon FocusIcon { get; protected set; }

    public void Refresh(RecipeHierarchyData inData)
    {
        TreeIcons = new List<RecipeIcon>();
        FocusIcon = null;

        int levelCount = inData == null ? 0 : inData.Levels.Count;
        HierarchyLevels = LevelRoot.GetComponentsInChildren(PrefabLevel, levelCount);
        for (int level = 0; level < levelCount; level++)
        {
            List<RecipeData> recipes = inData.Levels[level];
            List<RecipeIcon> icons = HierarchyLevels[level].gameObject.GetComponentsInChildren(PrefabIcon, recipes.Count);
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].Refresh(recipes[i]);
                icons[i].SetFocus(false);
                TreeIcons.Add(icons[i]);
            }
        }
    }

    /// <summary>
    /// Refreshes the learned state of every icon, which the links between them follow.
    /// </summary>
    public void RefreshLink()
    {
        foreach (RecipeIcon icon in TreeIcons)
            icon.RefreshLearn();
    }

    public void SetFocus(RecipeIcon inIcon)
    {
        if (FocusIcon != null)
            FocusIcon.SetFocus(false);
        FocusIcon = inIcon;
        if (FocusIcon != null)
            FocusIcon.SetFocus(true);
    }

    /// <summary>
    /// The first icon, row by row, that is not learned yet and can be learned; null when none.
    /// </summary>
    public RecipeIcon FindFirstCanLearn()
    {
        return TreeIcons.Find(x => !x.Learned && x.CanLearn);
    }
}
