using System;

/// <summary>
/// One opening condition of an event (baseEvent.Prerequisites); which fields count depends on the
/// matching baseEvent.PrerequisitesKind entry.
/// </summary>
[Serializable]
public class baseEventPrerequisite
{
    /// <summary>Owner: the player must hold OwnerValue of OwnerID of this kind.</summary>
    public E_OwnerKind OwnerKind = E_OwnerKind.None;
    public int OwnerID;
    public int OwnerValue;

    /// <summary>Event or Mission: the id whose flag must be set.</summary>
    public int MissionID;

    public int AchievementID;

    /// <summary>DayOfWeek: open on the days whose entry is true, indexed by the server day (Sunday 0).</summary>
    public bool[] Weeks = new bool[7];

    /// <summary>DateTime: the window, written "yyyyMMddHHmm".</summary>
    public string DateStart = string.Empty;
    public string DateEnd = string.Empty;

    /// <summary>BetweenChapters: open after event BetweenEventFrom (0 = from the start) until event BetweenEventTo.</summary>
    public int BetweenEventFrom;
    public int BetweenEventTo;

    /// <summary>Mission step condition: the mission and the step it must have reached (3 = not seen yet).</summary>
    public int FinishedMissionID;
    public int FinishedMissionStep;
}
