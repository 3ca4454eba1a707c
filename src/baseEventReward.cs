using System;

/// <summary>
/// One row of the EventReward table.
/// </summary>
[Serializable]
public class baseEventReward
{
    public int ID;
}
