/// <summary>
/// Action of a baseConnect.JsonConnect request within its E_ConnectKind: the second part of its path.
/// </summary>
public enum E_ConnectChoose
{
    /// <summary>
    /// Entries take implicit values from 0 in this order, so inserting one shifts the value of
    /// every entry after it, and anything that keeps them as numbers changes too.
    /// </summary>
    Login_Hello,
    Login_Signin,
    Login_Create,
    Login_Register,

    /// <summary>
    /// The part before the underscore groups entries by kind.
    /// </summary>
    Info_PlayierInfo,
    Info_Mails,
    Info_CheckBiscuit,
    Info_CheckLotteryAmount,
    Info_AllFlags,
    Info_FlagEvent,
    Info_FlagBattle,
    Info_Flags_Achievement,
    Info_Flags_Mission,
    Info_Flags_Album,
    Info_Flags_MixTable,
    Info_NotifyTips,
    Info_Friends,
    Info_ActivityRank,
    Info_SyncEnterMap,

    Revision_Rename,
    Revision_Teamup,
    Revision_Equip,
    Revision_UnEquip,
    Revision_UseItem,
    Revision_Achievement,
    Revision_Skilltree,
    Revision_ReplyMission,
    Revision_GetAchiGift,
    Revision_Album,
    Revision_Supporter,
    Revision_Sell,
    Revision_Preregistration,
    Revision_Prelogin,
    Revision_SetFastPwd,
    Revision_FindFastAcc,

    Item_Reinforce,
    Item_Mix,
    Item_Evolution,
    Item_MakerMix,
    Item_GetMix,
    Item_SellEquip,
    Item_SellItem,
    Item_SellMaterial,
    Item_SupplyReload,

    Battle_Begin,
    Battle_End,
    Battle_Lottery,
    Battle_Lazarus,
    Battle_SetWave,
    Battle_GetWave,
    Battle_GetBuff,
    Battle_NewBegin,

    Event_Trigger,

    Mail_GetGift,
    Mail_DelMail,

    Shop_Biscuit,

    Friendly_GetBattles,

    Friend_SearchList,
    Friend_Del,
    Friend_Ask,
    Friend_Agree,
    Friend_Disagree,
    Friend_Find,
    Friend_Gift,
    Friend_Visit,
    Friend_Omiyage,
    Friend_WhoComing,
    Friend_WhoComingReward,
    Friend_Shiny,

    Album_Report,

    Despatch_Get,
    Despatch_Setting,
    Despatch_Report,

    Guild_Reward,

    Tool_AddEvent,
}
