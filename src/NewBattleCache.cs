using System;
using UnityEngine;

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
    }

    /// <summary>
    /// Takes the unfinished battle of the sign-in reply's "state": {"state": 0, "event_id",
    /// "battle_id", "difficulty"}.
    /// </summary>
    public void SetCache(JSONObject inState)
    {
        EventID = inState.GetIntValue("event_id");
        BattleID = inState.GetIntValue("battle_id");
        Difficulty = (eBattleDifficulty)inState.GetIntValue("difficulty");
        IsExist = true;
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
        return json;
    }
}
