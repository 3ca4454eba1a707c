using System;

/// <summary>
/// What raising a mix item to one level costs (a row of baseItem.LevelCosts): creative points and
/// a count of one material.
/// </summary>
[Serializable]
public class baseItemLevel
{
    public int Level;
    public int CreativePoint;
    public int MaterialId;
    public int Count;
}
