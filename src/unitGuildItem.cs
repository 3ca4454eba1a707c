using System;
using System.Collections.Generic;

/// <summary>
/// One row of the GuildItem table: a guild research product and the item it gives per level.
/// </summary>
[Serializable]
public class unitGuildItem
{
    /// <summary>The product id of the guild research.</summary>
    public int Id;
    public int ItemId;
    /// <summary>One entry per research level; an item without levels is not shown.</summary>
    public List<int> LevelInfo = new List<int>();
}
