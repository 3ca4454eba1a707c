using System;
using System.Collections.Generic;
using Util;

/// <summary>
/// One gacha of the Lottery table: its price for one and for several shots, the chance tables
/// and the chances the detail panel shows.
/// </summary>
[Serializable]
public class baseLottery
{
    /// <summary>
    /// Chance of an equipment quality, in percent.
    /// </summary>
    [Serializable]
    public class EquipQualityChance
    {
        public int Quality;
        public float Chance;
    }

    public int ID;
    public E_LotteryType Type;

    public E_CostKind CostType;
    public int OnShotCostValue;
    public int MutiShotCostVale;
    /// <summary>A ticket that pays for the shot instead (0 = none), and how many one or several shots take.</summary>
    public int TicketId;
    public int OneShotTicketCount;
    public int MultiShotTicketCount;
    /// <summary>How many draws a multi-shot makes.</summary>
    public int MutiShotCount;

    /// <summary>Open window ("yyyy/MM/dd HH:mm:ss"); an empty time leaves that side open.</summary>
    public string StartTime = string.Empty;
    public string EndTime = string.Empty;

    public List<baseLotteryTable> Tables = new List<baseLotteryTable>();

    public List<EquipQualityChance> EquipQualityChances = new List<EquipQualityChance>();
    public float MaterialChance;
    public float FragmentChances;
    public float ItemChances;

    /// <summary>
    /// True when the server time is inside the open window.
    /// </summary>
    public bool IsTimeValid()
    {
        DateTime now = DateTimeHelper.DateTimeNow;
        if (!string.IsNullOrEmpty(StartTime) && now < DateTimeHelper.GetDateTime(StartTime))
            return false;
        if (!string.IsNullOrEmpty(EndTime) && now > DateTimeHelper.GetDateTime(EndTime))
            return false;
        return true;
    }
}
