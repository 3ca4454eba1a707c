/*
 * Static definition of one character: base stats, leader skill, art and Spine settings, voice keys
 * and localized texts. Localized text is held in baseLocalMessage fields, and the Key properties
 * build matching lookup keys from the ID. Chat lines live in one flat array of 18 slots indexed by
 * mood, appetite and a random slot. GetChatsId computes the start of a three-line block, and
 * GetChats, GetChat and RandomChat read from it. Init must run before the arrays are used, because
 * a default struct leaves them null.
 */
using System.Collections.Generic;
using UnityEngine;

using ZalviMex;
using System;

/// <summary>
/// Because this is a struct, a copy duplicates the value fields but still shares every array and
/// the ExtraSkill list.
/// </summary>
[System.Serializable]
public struct baseCharacter
{
    public const int ChatMoodCount = 3;
    public const int ChatAppetiteCount = 2;
    public const int ChatRandomCount = 3;
    /// <summary>
    /// 3 moods × 2 appetites × 3 random lines gives 18 chat slots.
    /// </summary>
    public const int ChatCount = ChatMoodCount * ChatAppetiteCount * ChatRandomCount;

    public const int ConversationCount = 3;
    public const int LeaderSkillParaCount = 3;

    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyArtTitle = "{0}_ArtTitle";
    public const string LocalizeKeyDescription = "{0}_Description";
    public const string LocalizeKeyLeaderTitle = "{0}_LeaderTitle";
    public const string LocalizeKeyBreed = "{0}_Breed";
    /// <summary>
    /// {1:00} pads the index to two digits, so ID 12 and index 5 give 12_05_Chat.
    /// </summary>
    public const string LocalizeKeyChat = "{0}_{1:00}_Chat";
    public const string LocalizeKeyConversation = "{0}_{1:00}_Conversation";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeArtTitle;
    public baseLocalMessage LocalizeDescription;
    public baseLocalMessage LocalizeBreed;
    public baseLocalMessage LocalizeLeaderTitle;
    public baseLocalMessage[] LocalizeConversations;
    public baseLocalMessage[] LocalizeChats;

    public int ID;
    public int MaxLevel;
    public E_Feature Feature;
    public E_Mold Mold;
    public E_GrowClass GrowClass;
    public int BaseHP;
    public int BaseAtk;
    public int BaseDef;
    public int BaseSpeed;
    public int BaseAngry;
    public int NormalAttackSkill;
    public int StartFriendShip;
    public string ArtName;
    public int BaseCritical;
    public eLeaderSkill LeaderSkill;
    public float[] LeaderSkillPara;
    public E_Skill_Amount LeaderAmount;
    public int LeaderSkillID;
    public string LeaderIcon;
    public int[] TalentID;
    public int[] TalentLevel;
    public string IconID;
    public string PictureID; // 美術身體圖Key
    public Vector2[] PictureDelta; // 美術身體圖偏移
    public float TalkScale; // 美術對話縮放
    public bool[] PictureMirror;// 左右鏡射

    public baseSpineModule BattleMold;

    public baseSpineModule EventMold;

    public int SummonCount;
    public int TrainingCount;

    public string ChatStrings;

    public bool Enable;

    public Vector2[] FaceOffDelta;


    public Vector2[] MoodOffsetPos;
    public Vector2[] MoodOffsetRot;
    public Vector2[] MoodOffsetScale;

    public eCharacterSize Size;
    public eCreatureType CreatureType;

    public eSexType SexType;
    public eJoinType JoinType;
    public int UnlockEventFlag;

    public int AlbumScaleSize;

    public float PvpPictureScale;
    public bool PvpLeftMirror;
    public bool PvpRightMirror;

    public string VoiceNormal;
    public string VoiceInteractive;
    public string VoiceAppear;
    public string VoiceWeak, VoiceWin, VoiceLetsGo, VoiceDaze;

    public List<unitSkill> ExtraSkill;

    public int LotteryId;
    /// <summary>
    /// Name and the other text properties return the message loaded into the field. The Key
    /// properties only format the ID into a lookup key; for example, ID 12 gives 12_Name.
    /// </summary>
    public string Name { get { return LocalizeName.GetMessage(); } }
    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string ArtTitle { get { return LocalizeArtTitle.GetMessage(); } }
    public string KeyArtTitle { get { return string.Format(LocalizeKeyArtTitle, ID); } }
    public string Description { get { return LocalizeDescription.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Breed { get { return LocalizeBreed.GetMessage(); } }
    public string KeyBreed { get { return string.Format(LocalizeKeyBreed, ID); } }
    public string LeaderTitle { get { return LocalizeLeaderTitle.GetMessage(); } }
    public string KeyLeaderTitle { get { return string.Format(LocalizeKeyLeaderTitle, ID); } }
    public string GetKeyConveration(int inId) { return string.Format(LocalizeKeyConversation, ID, inId); }
    /// <summary>
    /// Ids must be non-negative. Only ids at or past the end of the array return an empty string.
    /// </summary>
    public string GetConversation(int inId) { return inId >= LocalizeConversations.Length ? string.Empty : LocalizeConversations[inId].GetMessage(); }
    public string GetKeyChat(int inId) { return string.Format(LocalizeKeyChat, ID, inId); }
    public string GetChat(int inId) { return inId >= LocalizeChats.Length ? string.Empty : LocalizeChats[inId].GetMessage(); }

    static public int GetChatsId(int inMood, int inAppetite)
    {
        // C#'s % keeps the sign of the input, so mood and appetite must be non-negative or the
        // result goes negative. Example: mood 4 and appetite 1 become 1 and 1, giving ((1×2)+1)×3
        // = 9, which is the block 9 to 11.
        inMood = inMood % ChatMoodCount;
        inAppetite = inAppetite % ChatAppetiteCount;
        return ((inMood * ChatAppetiteCount) + inAppetite) * ChatRandomCount;
    }

    static public int GetChatId(int inMood, int inAppetite, int inId)
    {
        // The third index wraps into 0 to 2, so id 4 picks the second line of the block.
        return GetChatsId(inMood, inAppetite) + (inId % ChatRandomCount);
    }

    public string[] GetChats(int inMood, int inAppetite)
    {
        int tmpIdStart = GetChatsId(inMood, inAppetite);
        // Always returns three entries, each empty where the chat array is too short.
        return new string[] { GetChat(tmpIdStart), GetChat(tmpIdStart + 1), GetChat(tmpIdStart + 2) };
    }

    public string GetChat(int inMood, int inAppetite, int inId)
    {
        inId = inId % ChatRandomCount;
        int tmpId = GetChatsId(inMood, inAppetite);
        return GetChat(tmpId + inId);
    }

    public string RandomChat(int inMood, int inAppetite)
    {
        string[] tmpChats = GetChats(inMood, inAppetite);

        if (tmpChats == null || tmpChats.Length == 0)
        {
            return string.Empty;
        }
        else
        {
            string tmpStr = string.Empty;

            // Unity's integer Random.Range excludes the upper bound, so each of the three lines
            // can be picked.
            tmpStr = tmpChats[UnityEngine.Random.Range(0, tmpChats.Length)];

            // The placeholder [s]playname[/s] is replaced by the current player's name.
            return tmpStr.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
        }
    }

    public void Init()
    {
        ID = 0;
        MaxLevel = 0;
        Feature = E_Feature.None;
        Mold = E_Mold.Impulse;
        GrowClass = E_GrowClass.Normal;
        BaseHP = 10;
        BaseAtk = 10;
        BaseDef = 10;
        BaseSpeed = 10;
        BaseAngry = 10;
        TalentID = new int[3];
        TalentLevel = new int[3];
        PictureMirror = new bool[2];

        // The chained assignment sets both keys to empty.
        IconID = PictureID = string.Empty;
        PictureDelta = new Vector2[2];
        PictureDelta[0] = Vector2.zero;
        PictureDelta[1] = Vector2.zero;
        TalkScale = 1.0f;
        PictureMirror[0] = false;
        PictureMirror[1] = false;

        BattleMold.Init();
        EventMold.Init();

        Enable = false;
        // Each mood array has ten slots. The loop sets position (0, 333) and scale (1, 1), while
        // rotation stays at Vector2's zero default.
        int tmpMoodNum = 10;
        MoodOffsetPos = new Vector2[tmpMoodNum];
        MoodOffsetRot = new Vector2[tmpMoodNum];
        MoodOffsetScale = new Vector2[tmpMoodNum];

        for(int i = 0;i<tmpMoodNum;i++)
        {
            MoodOffsetPos[i] = new Vector2(0.0f, 333.0f);
            MoodOffsetScale[i] = new Vector2(1, 1);
        }

        Size = eCharacterSize.Normal;
        CreatureType = eCreatureType.Undefine;

        NormalAttackSkill = 0;
        FaceOffDelta = new Vector2[2];
        FaceOffDelta[0] = Vector2.zero;
        FaceOffDelta[1] = Vector2.zero;

        StartFriendShip = 0;
        ArtName = string.Empty;
        BaseCritical = 0;
        LeaderSkill = eLeaderSkill.None;
        // LeaderSkillPara always gets LeaderSkillParaCount entries, and the loop writes zeros into
        // them explicitly.
        LeaderSkillPara = new float[LeaderSkillParaCount];

        for (int i = 0; i < LeaderSkillPara.Length; ++i)
        {
            LeaderSkillPara[i] = 0;
        }
        LeaderAmount = E_Skill_Amount.Unit;
        LeaderSkillID = 0;
        LeaderIcon = string.Empty;
        SexType = eSexType.UnDefine;
        JoinType = eJoinType.Bronze;
        UnlockEventFlag = 0;
        AlbumScaleSize = 100;

        LocalizeName = new baseLocalMessage();
        LocalizeArtTitle = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
        LocalizeBreed = new baseLocalMessage();
        LocalizeLeaderTitle = new baseLocalMessage();

        LocalizeConversations = new baseLocalMessage[ConversationCount];
        for (int i = 0; i < ConversationCount; ++i)
        {
            LocalizeConversations[i] = new baseLocalMessage();
        }

        // Fills every chat slot, so GetChat can index any of the 18.
        LocalizeChats = new baseLocalMessage[ChatCount];
        for (int i = 0; i < ChatCount; ++i)
        {
            LocalizeChats[i] = new baseLocalMessage();
        }

        PvpPictureScale = 1.0f;

        PvpRightMirror = PvpLeftMirror = false;

        VoiceNormal = VoiceInteractive = VoiceAppear = string.Empty;

        ExtraSkill = new List<unitSkill>();

        LotteryId = 20000;
        VoiceWeak = VoiceWin = VoiceLetsGo = VoiceDaze = String.Empty;
    }
}
