using System;
using System.Collections.Generic;

/// <summary>
/// One chance table of a lottery: the gifts it can give, each with its Chances.
/// </summary>
[Serializable]
public class baseLotteryTable
{
    public List<baseGift> Gifts = new List<baseGift>();
}
