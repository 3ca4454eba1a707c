using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;

/// <summary>
/// The player's progress flags (ManagerSave.Flags): finished events, mission steps, achievements,
/// battle stars, album rewards taken and the mix recipes learnt. The Refresh* methods read them
/// again from the server; each reply carries its flags in "list".
/// </summary>
public class SaveFlags
{
    public List<EventFlag> EventFlags = new List<EventFlag>();
    public List<unitMission> MissionFlags = new List<unitMission>();
    public List<unitAchievement> AchievementFlags = new List<unitAchievement>();
    public List<BattleFlag> BattleFlags = new List<BattleFlag>();
    public List<MixData> MixFlags = new List<MixData>();
    public Dictionary<eAlbumType, List<int>> AlbumFlags = new Dictionary<eAlbumType, List<int>>();

    /// <summary>
    /// All the flags of the sign-in reply's "flags": "event", "mission", "achievement" and
    /// "mixtable", each a list as the Refresh* replies give it, "battle" {id, difficulty, star: three
    /// 0/1} per battle fought and "album" {type, id} per album reward taken. A missing list is empty.
    /// </summary>
    public void SetAllFlag(JSONObject inJson)
    {
        JSONObject flags = inJson != null && inJson.HasField("flags") ? inJson["flags"] : new JSONObject();
        ReadEventFlags(flags["event"]);
        ReadMissionFlags(flags["mission"]);
        ReadAchiFlags(flags["achievement"]);
        ReadMixtableFlags(flags["mixtable"]);
        ReadBattleFlags(flags["battle"]);
        AlbumFlags.Clear();
        JSONObject albums = flags["album"];
        for (int i = 0; albums != null && i < albums.Count; i++)
            AddAlbumFlag((eAlbumType)albums[i].GetIntValue("type"), albums[i].GetIntValue("id"));
    }

    #region Events
    /// <summary>True when the event has been done.</summary>
    public bool ChcekEvent(int inEventId)
    {
        return EventFlags.Exists(x => x.EventID == inEventId);
    }

    /// <summary>Reply "list": the ids of the events done; the event watchers are told (RefreshEventFlags).</summary>
    public void RefreshEventFlags(Action inCallback = null)
    {
        ManagerConnect.Info.GetFlagsEvent((JSONObject inJson) =>
        {
            if (inJson != null && inJson.HasField("list"))
            {
                ReadEventFlags(inJson["list"]);
                Util.FrameworkManager.Instance.SendMessage(ZalviMex.EventWatcher.EventRefreshEventFlags);
            }
            if (inCallback != null)
                inCallback();
        });
    }

    /// <summary>The ids of the events done.</summary>
    void ReadEventFlags(JSONObject inList)
    {
        EventFlags.Clear();
        for (int i = 0; inList != null && i < inList.Count; i++)
            EventFlags.Add(new EventFlag { EventID = inList[i].IntNum });
    }

    /// <summary>The highest chapter of the main story with a stage done; 1 when none is.</summary>
    public int GetMainBattleEventMaxChapterIndex()
    {
        int maxChapter = ManagerData.GameData.GetMainBattleEventMaxChapterIndex();
        for (int chapter = maxChapter; chapter > 1; chapter--)
        {
            if (GetMainBattleEventMaxStageIndex(chapter) > 0)
                return chapter;
        }
        return 1;
    }

    /// <summary>The highest stage done in the chapter's main story; 0 when none is.</summary>
    public int GetMainBattleEventMaxStageIndex(int inChapterIndex)
    {
        int maxStage = 0;
        foreach (baseEvent mainEvent in ManagerData.GameData.GetMainBattleEventsByChapterIndex(inChapterIndex))
        {
            if (mainEvent.nStageIndex > maxStage && ChcekEvent(mainEvent.ID))
                maxStage = mainEvent.nStageIndex;
        }
        return maxStage;
    }

    /// <summary>True when the last stage of the highest chapter reached is done.</summary>
    public bool IsPassMainBattleEventLastStage()
    {
        int chapter = GetMainBattleEventMaxChapterIndex();
        return GetMainBattleEventMaxStageIndex(chapter) >= ManagerData.GameData.GetMainBattleEventMaxStageIndex(chapter);
    }
    #endregion

    #region Missions
    /// <summary>Reply "list": {id, step, count} per mission.</summary>
    public void RefreshMissionFlags(Action inCallback = null)
    {
        ManagerConnect.Info.GetFlagsMission((JSONObject inJson) =>
        {
            if (inJson != null && inJson.HasField("list"))
                ReadMissionFlags(inJson["list"]);
            if (inCallback != null)
                inCallback();
        });
    }

    void ReadMissionFlags(JSONObject inList)
    {
        MissionFlags.Clear();
        for (int i = 0; inList != null && i < inList.Count; i++)
        {
            MissionFlags.Add(new unitMission
            {
                ID = inList[i].GetIntValue("id"),
                Step = inList[i].GetIntValue("step"),
                MissionCount = inList[i].GetIntValue("count")
            });
        }
    }
    #endregion

    #region Achievements
    /// <summary>Reply "list": {id, count, status} per achievement.</summary>
    public void RefreshAchiFlags(Action inCallback)
    {
        ManagerConnect.Info.GetFlagsAchievement((JSONObject inJson) =>
        {
            if (inJson != null && inJson.HasField("list"))
                ReadAchiFlags(inJson["list"]);
            if (inCallback != null)
                inCallback();
        });
    }

    void ReadAchiFlags(JSONObject inList)
    {
        AchievementFlags.Clear();
        for (int i = 0; inList != null && i < inList.Count; i++)
        {
            unitAchievement achievement = new unitAchievement();
            achievement.SetInfo(inList[i]);
            AchievementFlags.Add(achievement);
        }
    }

    public unitAchievement GetAchievement(int inId)
    {
        return AchievementFlags.Find(x => x.DataID == inId);
    }

    public List<unitAchievement> AllAchievement()
    {
        return AchievementFlags;
    }

    /// <summary>Status 1 is completed and 2 is completed with the gift taken.</summary>
    public bool IsPassAchievement(int inId)
    {
        unitAchievement achievement = GetAchievement(inId);
        return achievement != null && achievement.Status >= 1;
    }
    #endregion

    #region Battles
    /// <summary>Reply "list": {id, difficulty, star: three 0/1} per battle fought.</summary>
    public void RefreshBattleFlags(Action inCallback = null)
    {
        ManagerConnect.Info.GetFlagsBattle((JSONObject inJson) =>
        {
            if (inJson != null && inJson.HasField("list"))
                ReadBattleFlags(inJson["list"]);
            if (inCallback != null)
                inCallback();
        });
    }

    void ReadBattleFlags(JSONObject inList)
    {
        BattleFlags.Clear();
        for (int i = 0; inList != null && i < inList.Count; i++)
        {
            BattleFlag flag = new BattleFlag { BattleID = inList[i].GetIntValue("id"), Difficulty = (eBattleDifficulty)inList[i].GetIntValue("difficulty") };
            flag.Init();
            JSONObject stars = inList[i]["star"];
            for (int s = 0; stars != null && s < stars.Count && s < BattleFlag.StarCount; s++)
                flag.BattleStarArray[s] = stars[s].IntNum > 0;
            BattleFlags.Add(flag);
        }
    }

    public bool HasBattleFlag(int inBattleId, eBattleDifficulty inDifficulty = eBattleDifficulty.Easy)
    {
        return BattleFlags.Exists(x => x.BattleID == inBattleId && x.Difficulty == inDifficulty);
    }

    /// <summary>Never null: a battle not fought yet gives an empty flag without stars.</summary>
    public BattleFlag GetBattleFlag(int inBattleId, eBattleDifficulty inDifficulty)
    {
        BattleFlag flag = BattleFlags.Find(x => x.BattleID == inBattleId && x.Difficulty == inDifficulty);
        if (flag == null)
        {
            flag = new BattleFlag { BattleID = inBattleId, Difficulty = inDifficulty };
            flag.Init();
        }
        return flag;
    }
    #endregion

    #region Album
    public void AddAlbumFlag(eAlbumType inType, int inId)
    {
        if (!AlbumFlags.ContainsKey(inType))
            AlbumFlags[inType] = new List<int>();
        if (!AlbumFlags[inType].Contains(inId))
            AlbumFlags[inType].Add(inId);
    }

    public bool HasAlbumFlag(eAlbumType inType, int inId)
    {
        return AlbumFlags.ContainsKey(inType) && AlbumFlags[inType].Contains(inId);
    }

    public int GetAlbumFlagCount(eAlbumType inType)
    {
        return AlbumFlags.ContainsKey(inType) ? AlbumFlags[inType].Count : 0;
    }
    #endregion

    #region Mix recipes
    public bool IsMixExist(int inMixId)
    {
        return MixFlags.Exists(x => x.flags_mixtable_id == inMixId);
    }

    /// <summary>Adds the recipe or replaces its level. A null recipe changes nothing.</summary>
    public void SetMixData(MixData inMix)
    {
        if (inMix == null)
            return;
        MixFlags.RemoveAll(x => x.flags_mixtable_id == inMix.flags_mixtable_id);
        MixFlags.Add(inMix);
    }

    /// <summary>Reply "list": {flags_mixtable_id, lv} per recipe learnt.</summary>
    public void RefreshMixtableFlags(Action inCallback)
    {
        ManagerConnect.Info.GetFlagsMixTable((JSONObject inJson) =>
        {
            if (inJson != null && inJson.HasField("list"))
                ReadMixtableFlags(inJson["list"]);
            if (inCallback != null)
                inCallback();
        });
    }

    void ReadMixtableFlags(JSONObject inList)
    {
        MixFlags.Clear();
        for (int i = 0; inList != null && i < inList.Count; i++)
            SetMixData(new MixData { flags_mixtable_id = inList[i].GetIntValue("flags_mixtable_id"), lv = inList[i].GetIntValue("lv") });
    }
    #endregion
}
