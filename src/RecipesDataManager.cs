using System.Collections.Generic;
using UGui;
using Util;

/// <summary>
/// Builds the recipe trees from the Skilltree table, once, and hands each recipe page its rows.
/// </summary>
public class RecipesDataManager : Framework
{
    private Dictionary<E_Property, RecipeHierarchyData> _pages;

    /// <summary>
    /// The tree of the page (RecipesPanel.ERecipesPage order).
    /// </summary>
    public RecipeHierarchyData GetPageHierarchyData(int inPageIndex)
    {
        if (_pages == null)
            Build();

        E_Property property = RecipesPanel.GetPageProperty(inPageIndex);
        RecipeHierarchyData data;
        if (!_pages.TryGetValue(property, out data))
        {
            data = new RecipeHierarchyData(property);
            _pages[property] = data;
        }
        return data;
    }

    /// <summary>
    /// One RecipeData per enabled node; a node sits one row below its lowest prerequisite.
    /// </summary>
    private void Build()
    {
        _pages = new Dictionary<E_Property, RecipeHierarchyData>();

        Dictionary<int, RecipeData> recipes = new Dictionary<int, RecipeData>();
        List<RecipeData> order = new List<RecipeData>();
        foreach (baseSkilltree node in ManagerData.GameData.SkillTrees)
        {
            if (node.IsEmpty || !node.Enable || recipes.ContainsKey(node.ID))
                continue;
            RecipeData recipe = new RecipeData(node);
            recipes.Add(node.ID, recipe);
            order.Add(recipe);
        }

        foreach (RecipeData recipe in order)
        {
            if (recipe.Info.PreSkills == null)
                continue;
            foreach (int preSkill in recipe.Info.PreSkills)
            {
                RecipeData parent;
                if (preSkill > 0 && recipes.TryGetValue(preSkill, out parent))
                    recipe.Parents.Add(parent);
            }
        }

        foreach (RecipeData recipe in order)
        {
            recipe.HierarchyLevel = GetLevel(recipe, 0);
            RecipeHierarchyData page;
            if (!_pages.TryGetValue(recipe.Info.Property, out page))
            {
                page = new RecipeHierarchyData(recipe.Info.Property);
                _pages.Add(recipe.Info.Property, page);
            }
            page.Add(recipe);
        }
    }

    /// <summary>
    /// 0 without prerequisites, else one more than the deepest prerequisite; a loop in the table
    /// stops at the number of nodes walked.
    /// </summary>
    private static int GetLevel(RecipeData inRecipe, int inDepth)
    {
        if (inDepth > 64)
            return inDepth;
        int level = 0;
        foreach (RecipeData parent in inRecipe.Parents)
            level = System.Math.Max(level, GetLevel(parent, inDepth + 1) + 1);
        return level;
    }
}
