using System;

/// <summary>
/// One map event of the Events table: a talk, a battle, a gift, a mix mission... with the
/// conditions that open it.
/// </summary>
[Serializable]
public class baseEvent
{
    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeSceneryName;
    public baseLocalMessage LocalizeChapterTitle;
    public baseLocalMessage LocalizeChapterName;
    public baseLocalMessage LocalizeConfirmConversation;
    public baseLocalMessage LocalizeStageSlogan1;
    public baseLocalMessage LocalizeStageSlogan2;
    public baseLocalMessage LocalizeActivityInfo;

    public int ID;
    public E_EventKind Kind;
    public bool Enable = true;
    public E_EventTiming Timing;

    /// <summary>Chapter and stage of a story battle, as the table writes them ("3").</summary>
    public string CharterIndex = string.Empty;
    public string StageIndex = string.Empty;
    public string ChapterBackGround = string.Empty;
    /// <summary>The boss picture shown on the chapter's stage map.</summary>
    public string Facial = string.Empty;
    /// <summary>What the stage map shows as the reward of a story stage.</summary>
    public ActivityRewardImage ActivityReward;

    /// <summary>
    /// Talks of the event: 0 the opening talk, 1 the report talk, 2 the talk once the mix mission
    /// is done, 3 the talk before the opening one, 4 the talk after a little game. 0 is no talk.
    /// </summary>
    public int[] ConversationID = new int[5];

    public int BattleID;
    public bool bActivityBattle;
    public bool bDailyEvent;

    public baseGift Gift;
    /// <summary>The event that ends the stage; its gift is the stage reward shown on the map.</summary>
    public int FinalEvent;
    public int LittleGameId;
    public int MixListID;
    public int MixMissionID;
    public int MarkFinishedMissionID;

    /// <summary>Kind of the owned things a finished mix mission takes away.</summary>
    public E_OwnerKind TaskKind = E_OwnerKind.None;

    /// <summary>"1" shows the event locked, "2" locked until its mission step or conditions are met.</summary>
    public string LockEventStatus = string.Empty;

    /// <summary>Two opening conditions; a None kind always passes.</summary>
    public E_PrerequisitesKind[] PrerequisitesKind = new E_PrerequisitesKind[2];
    public baseEventPrerequisite[] Prerequisites = new baseEventPrerequisite[] { new baseEventPrerequisite(), new baseEventPrerequisite() };

    /// <summary>The stage as a number; 0 when StageIndex is not one.</summary>
    public int nStageIndex
    {
        get
        {
            int stage;
            return int.TryParse(StageIndex, out stage) ? stage : 0;
        }
    }
}
