using System;

/// <summary>
/// One despatch of the Despatch table.
/// </summary>
[Serializable]
public class baseDespatch
{
    public int Id;
}
