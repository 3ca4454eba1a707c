using System.Collections.Generic;

/// <summary>
/// The recipes of one page (one property) by tree row: Levels[n] holds the recipes whose
/// HierarchyLevel is n, in table order.
/// </summary>
public class RecipeHierarchyData
{
    public E_Property Property;
    public List<List<RecipeData>> Levels = new List<List<RecipeData>>();

    public RecipeHierarchyData(E_Property inProperty)
    {
        Property = inProperty;
    }

    public void Add(RecipeData inData)
    {
        while (Levels.Count <= inData.HierarchyLevel)
            Levels.Add(new List<RecipeData>());
        Levels[inData.HierarchyLevel].Add(inData);
    }
}
