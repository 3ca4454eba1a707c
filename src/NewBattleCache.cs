using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex;

/// <summary>
/// The state of a battle in progress, kept by ManagerTempInfo so a battle can be resumed: which
/// event and battle started it, and what the event scene looked like before it (LocalData), so
/// the scene can be put back when the battle ends. BattleBeginLocalCache also keeps a copy in
/// PlayerPrefs; Clear removes it.
/// </summary>
public class NewBattleCache
{
    const string PrefKey = "NewBattleCache";

    /// <summary>What the event scene needs after the battle.</summary>
    [Serializable]
    public class LocalCacheData
    {
        /// <summary>The event object that started the battle; empty when none.</summary>
        public string BattleEventObjName = string.Empty;
        public bool BattleOver;
        /// <summary>The conversations played after a won or a lost battle, and the reward event; 0 for none.</summary>
        public int EndTalk;
        public int EndFailedTalk;
        public int EndRewardEvent;
        public Vector3 CamPos;
        public Vector3 CharPos;
        public Vector3 CharScale;
        public Vector3 NPCScale;
    }

    /// <summary>The friend helping in the battle; ItsID 0 and an empty PlayerID when none.</summary>
    [Serializable]
    public class FriendCacheData
    {
        /// <summary>The friend's player id, sent as friend_id when the battle begins.</summary>
        public string PlayerID = string.Empty;
        /// <summary>The character the friend lends.</summary>
        public int ItsID;
        /// <summary>The equipment on that character; 0 for none.</summary>
        public int EquipID;
        public string PlayerName = string.Empty;
        /// <summary>A friend of the player, or a stranger the victory screen offers to befriend.</summary>
        public eFriendType FriendType;
        /// <summary>The friendship (mood) the lent character fights with.</summary>
        public int FriendShip;
        /// <summary>The lent character and its equipment, as the friend list gave them.</summary>
        [NonSerialized] public unitCharacter HelperCharacter;
        [NonSerialized] public unitEquip HelperEquip;
    }

    /// <summary>A fighter's state between waves: HP, angry value (Mp), property, buffs.</summary>
    [Serializable]
    public class FighterCacheData
    {
        public int Hp;
        public int Mp;
        public E_Property eProperty;
        public bool UseSkillAtk;
        public int LeaderSkillCounter;
        public Dictionary<E_SkillKind_Target, FighterCommander.BuffState> BuffMap = new Dictionary<E_SkillKind_Target, FighterCommander.BuffState>();
        public Dictionary<E_SkillKind_Target, FighterCommander.BuffState> DebuffMap = new Dictionary<E_SkillKind_Target, FighterCommander.BuffState>();

        public FighterCacheData()
        {
        }

        public FighterCacheData(FighterCommander inFighter)
        {
            Hp = inFighter.Hp;
            Mp = inFighter.AngryValue;
            eProperty = inFighter.MyProperty;
            UseSkillAtk = inFighter.UseSkillAtk;
            LeaderSkillCounter = inFighter.LeaderData != null ? inFighter.LeaderData.Counter : 0;
            foreach (var item in inFighter.BuffMap)
                BuffMap[item.Key] = new FighterCommander.BuffState { Value = item.Value.Value, Round = item.Value.Round, Amount = item.Value.Amount };
            foreach (var item in inFighter.DebuffMap)
                DebuffMap[item.Key] = new FighterCommander.BuffState { Value = item.Value.Value, Round = item.Value.Round, Amount = item.Value.Amount };
        }
    }

    /// <summary>The battle items: used count, total and cooldown per slot.</summary>
    [Serializable]
    public class ItemCacheData
    {
        public int[] UseItemCount = new int[0];
        public int[] TotalItemCount = new int[0];
        public float[] ItemCD = new float[0];
    }

    /// <summary>What the star conditions count: the items and skills used (and on bosses).</summary>
    [Serializable]
    public class ConditionCacheData
    {
        public List<int> UseItemList = new List<int>();
        public List<int> UseItemToBossList = new List<int>();
        public List<int> UseSkillList = new List<int>();
        public List<int> UseSkillToBossList = new List<int>();
        public int UseItemCount;
        public int UseSkillCount;
    }

    [Serializable]
    class SavedCache
    {
        public int EventID;
        public int BattleID;
        public eBattleDifficulty Difficulty;
        public bool IsEventBattle;
        public LocalCacheData LocalData;
    }

    public int EventID;
    public int BattleID;
    public eBattleDifficulty Difficulty;
    /// <summary>True for a battle of a story event object, false for an activity battle.</summary>
    public bool IsEventBattle;
    public LocalCacheData LocalData = new LocalCacheData();
    /// <summary>The opponent of a PvP battle.</summary>
    public PvpOpponent PvpData = new PvpOpponent();
    public FriendCacheData FriendCache = new FriendCacheData();
    public eBattleType BattleType = eBattleType.PVE;
    /// <summary>The scene to go back to after the battle, one lower than its E_Scene value.</summary>
    public int PreSceneIdx = (int)E_Scene.MainGame - 1;

    // The battle in progress, saved between waves (GameBattleMode.SaveBattleCache).
    /// <summary>Set once a wave's state was saved: a resumed battle then starts from it.</summary>
    public bool UseFirstWave;
    public int FinalWave;
    public int NowRound;
    public int TotalRound;
    public int CurDropCount;
    public bool UseEnemyData;
    public ItemCacheData ItemCache = new ItemCacheData();
    public List<FighterCacheData> PlayerCache = new List<FighterCacheData>();
    public List<FighterCacheData> EnemyCache = new List<FighterCacheData>();
    public ConditionCacheData ConditionData = new ConditionCacheData();

    /// <summary>The gifts the battle drops on the way (its rewards), and how many; kept past its end for the victory panel.</summary>
    public List<baseGift> DropGift = new List<baseGift>();
    public int RewardCount { get { return DropGift.Count; } }
    /// <summary>The lottery boxes the victory screen offers.</summary>
    public List<baseGift> LotteryCache = new List<baseGift>();
    /// <summary>The friends who sent support items to this battle; kept past its end for the victory panel.</summary>
    public List<SupportItem> SupportList = new List<SupportItem>();

    /// <summary>Whether a battle is cached: set up, or resumed from the sign-in state.</summary>
    public bool IsCacheExist()
    {
        return IsExist || BattleID != 0;
    }

    public void SetItemCache(List<int> inCount, List<int> inTotal, List<float> inCD)
    {
        ItemCache = new ItemCacheData
        {
            UseItemCount = inCount != null ? inCount.ToArray() : new int[0],
            TotalItemCount = inTotal != null ? inTotal.ToArray() : new int[0],
            ItemCD = inCD != null ? inCD.ToArray() : new float[0],
        };
    }

    public void SetPlayerCache(List<FighterCommander> inList)
    {
        PlayerCache = inList.ConvertAll(x => new FighterCacheData(x));
    }

    public void SetEnemyCache(List<FighterCommander> inList)
    {
        EnemyCache = inList.ConvertAll(x => new FighterCacheData(x));
    }

    public void SetBattleConditionCache(GameBattleMode inMode)
    {
        ConditionData = new ConditionCacheData
        {
            UseItemList = new List<int>(inMode.UseItemList),
            UseItemToBossList = new List<int>(inMode.UseItemToBossList),
            UseSkillList = new List<int>(inMode.UseSkillList),
            UseSkillToBossList = new List<int>(inMode.UseSkillToBossList),
            UseItemCount = inMode.UseItemCount,
            UseSkillCount = inMode.UseSkillCount,
        };
    }

    /// <summary>The PvP opponent's leader skill: that of its leader's character.</summary>
    public LeaderSkillData GetEnemyLeaderData()
    {
        LeaderSkillData data = new LeaderSkillData();
        if (PvpData == null || PvpData.Team == null || PvpData.Leader < 0 || PvpData.Leader >= PvpData.Team.Count || PvpData.Team[PvpData.Leader].ID == 0)
        {
            data.Init();
            return data;
        }
        baseCharacter character = ManagerData.GameData.GetCharacter(PvpData.Team[PvpData.Leader].ID);
        data.Init(ref character);
        return data;
    }

    /// <summary>
    /// Set while a battle is cached to be resumed (the sign-in reply's "state"); the home screen
    /// then shows no daily reward or announcement.
    /// </summary>
    public bool IsExist;

    /// <summary>Set by a PvP battle: the home screen opens the PvP panel again after it.</summary>
    public bool IsLastGamePvp;

    /// <summary>Back to no battle.</summary>
    public void Init()
    {
        IsExist = false;
        IsLastGamePvp = false;
        EventID = 0;
        BattleID = 0;
        Difficulty = eBattleDifficulty.Easy;
        IsEventBattle = false;
        LocalData = new LocalCacheData();
        PvpData = new PvpOpponent();
        FriendCache = new FriendCacheData();
        ClearProgress();
        DropGift = new List<baseGift>();
        SupportList = new List<SupportItem>();
    }

    /// <summary>Forgets the progress of a battle (a new battle starts from its first wave).</summary>
    public void ClearProgress()
    {
        UseFirstWave = false;
        FinalWave = 0;
        NowRound = 0;
        TotalRound = 0;
        CurDropCount = 0;
        UseEnemyData = false;
        ItemCache = new ItemCacheData();
        PlayerCache = new List<FighterCacheData>();
        EnemyCache = new List<FighterCacheData>();
        ConditionData = new ConditionCacheData();
        LotteryCache = new List<baseGift>();
    }

    /// <summary>Removes the copy kept in PlayerPrefs.</summary>
    public void Clear()
    {
        IsExist = false;
        PlayerPrefs.DeleteKey(PrefKey);
        PlayerPrefs.Save();
    }

    public void Setup(int inEventId, int inBattleId, eBattleDifficulty inDifficulty, bool inIsEventBattle, string inEventObjName)
    {
        EventID = inEventId;
        BattleID = inBattleId;
        Difficulty = inDifficulty;
        IsEventBattle = inIsEventBattle;
        LocalData = new LocalCacheData { BattleEventObjName = inEventObjName ?? string.Empty };
        // A new battle starts without a friend helper; the prepare panel picks one after this.
        FriendCache = new FriendCacheData();
        BattleType = eBattleType.PVE;
        ClearProgress();
        // The battle goes back to the scene it was started from.
        int scene = ManagerMain.GameMain != null ? Array.IndexOf(ManagerMain.GameMain.SceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) : -1;
        PreSceneIdx = (scene > 0 && scene != (int)E_Scene.MainBattle ? scene : (int)E_Scene.MainGame) - 1;
        // A battle started on the story map keeps its event's talks (1 after a win, 4 after a loss) and the stage's reward event.
        if (scene == (int)E_Scene.MainEvent)
        {
            baseEvent row = ManagerData.GameData.GetEvent(inEventId);
            LocalData.EndTalk = row.ConversationID[1];
            LocalData.EndFailedTalk = row.ConversationID[4];
            LocalData.EndRewardEvent = row.FinalEvent;
        }
    }

    /// <summary>
    /// Notes where the camera, the player's character and the event object are, and keeps the
    /// whole cache in PlayerPrefs.
    /// </summary>
    public void BattleBeginLocalCache()
    {
        if (Camera.main != null)
            LocalData.CamPos = Camera.main.transform.position;
        GameObject character = GameObject.Find("EventCharacter");
        if (character != null)
        {
            LocalData.CharPos = character.transform.position;
            EventCharacter eventCharacter = character.GetComponent<EventCharacter>();
            if (eventCharacter != null)
                LocalData.CharScale = eventCharacter._tranScale;
        }
        if (!string.IsNullOrEmpty(LocalData.BattleEventObjName))
        {
            GameObject npc = GameObject.Find(LocalData.BattleEventObjName);
            if (npc != null)
                LocalData.NPCScale = npc.transform.localScale;
        }
        SavedCache saved = new SavedCache { EventID = EventID, BattleID = BattleID, Difficulty = Difficulty, IsEventBattle = IsEventBattle, LocalData = LocalData };
        PlayerPrefs.SetString(PrefKey, JsonUtility.ToJson(saved));
        PlayerPrefs.Save();
    }

    public Vector3 CamPos() { return LocalData.CamPos; }
    public Vector3 CharPos() { return LocalData.CharPos; }
    public Vector3 CharScale() { return LocalData.CharScale; }
    public Vector3 NPCScale() { return LocalData.NPCScale; }

    /// <summary>
    /// Takes the reply of Battle_NewBegin: the friend helper of the battle is the friend_id the
    /// server gives back (the one sent keeps its character and equipment); a reply without
    /// friend_id (no helper, or the empty reply of the tutorial battle) leaves no friend.
    /// </summary>
    public void NewBattleBeginCache(JSONObject inReply)
    {
        string friendId = inReply != null && inReply.HasField("friend_id") ? inReply["friend_id"].str : string.Empty;
        if (friendId != FriendCache.PlayerID)
            FriendCache = new FriendCacheData { PlayerID = friendId ?? string.Empty };
        // The gifts the battle will drop ("drop": baseGift objects); none in a reply without them.
        DropGift = new List<baseGift>();
        if (inReply != null && inReply.HasField("drop") && inReply["drop"].list != null)
        {
            foreach (JSONObject item in inReply["drop"].list)
            {
                baseGift gift = new baseGift();
                gift.FromJson(item);
                DropGift.Add(gift);
            }
        }
        // The items friends sent as support ("support": SupportItem objects).
        SupportList = new List<SupportItem>();
        for (int i = 0; inReply != null && inReply.HasField("support") && i < inReply["support"].Count; i++)
            SupportList.Add(JsonUtility.FromJson<SupportItem>(inReply["support"][i].ToString()));
    }

    /// <summary>
    /// Takes the unfinished battle of the sign-in reply's "state": {"state": 0, "event_id",
    /// "battle_id", "difficulty"}, and the progress Battle_SetWave saved ("wave", "round",
    /// "drop_count"): a battle past its first wave goes on from that wave.
    /// </summary>
    public void SetCache(JSONObject inState)
    {
        EventID = inState.GetIntValue("event_id");
        BattleID = inState.GetIntValue("battle_id");
        Difficulty = (eBattleDifficulty)inState.GetIntValue("difficulty");
        IsExist = true;
        ClearProgress();
        FinalWave = inState.GetIntValue("wave");
        UseFirstWave = FinalWave > 0;
        TotalRound = inState.GetIntValue("round");
        CurDropCount = inState.GetIntValue("drop_count");
    }

    /// <summary>
    /// Puts back what BattleBeginLocalCache kept of the same battle (the event scene around it);
    /// nothing kept, or another battle's copy, leaves the scene data empty.
    /// </summary>
    public void LoadLocalCache()
    {
        string text = PlayerPrefs.GetString(PrefKey, string.Empty);
        SavedCache saved = string.IsNullOrEmpty(text) ? null : JsonUtility.FromJson<SavedCache>(text);
        if (saved == null || saved.BattleID != BattleID)
        {
            LocalData = new LocalCacheData();
            return;
        }
        IsEventBattle = saved.IsEventBattle;
        LocalData = saved.LocalData ?? new LocalCacheData();
    }

    /// <summary>The cached battle sent with Battle_NewBegin: the difficulty chosen.</summary>
    public JSONObject GetCache()
    {
        JSONObject json = new JSONObject();
        json.AddField("difficulty", (int)Difficulty);
        // Between waves the saved progress goes along (Battle_SetWave).
        if (UseFirstWave)
        {
            json.AddField("battle_id", BattleID);
            json.AddField("wave", FinalWave);
            json.AddField("round", TotalRound);
            json.AddField("drop_count", CurDropCount);
        }
        return json;
    }
}
