/// <summary>
/// Kind of a map event (Events table).
/// </summary>
public enum E_EventKind
{
    Conversation = 0,
    Battle = 1,
    Activity = 2,
    EventLottery = 3,
    MixMission = 4,
    Gift = 5,
    Skill = 6,
    Reciprocation = 7,
    MixList = 8,
    Teaching = 9,
    Course = 10,
    UpdateMissionStep = 11,
}
