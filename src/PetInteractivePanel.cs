using UnityEngine;
using UGui;

/// <summary>
/// Interaction with a friend's pet (Friend/Friend_Omiyage), each action once a day. The actions
/// done today for each friend are kept in PlayerPrefs: one JSON object, a list of action numbers
/// under each friend's id, with the day under CacheDateKey.
/// </summary>
public class PetInteractivePanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/PetInteractivePanel";
    public const string CacheKey = "FriendInteractiveCache";
    public const string CacheDateKey = "FriendInteractiveCacheDate";

    public string FriendId { get; protected set; }

    /// <summary>
    /// The actions done today per friend id (an array of numbers each); empty when none is kept.
    /// </summary>
    public static JSONObject GetFriendInteractiveCahceList()
    {
        if (!PlayerPrefs.HasKey(CacheKey) || PlayerPrefs.GetString(CacheDateKey) != Util.DateTimeHelper.GetCurrentDate())
        {
            return new JSONObject(JSONObject.Type.OBJECT);
        }
        return new JSONObject(PlayerPrefs.GetString(CacheKey));
    }

    public void Refresh(string inFriendId)
    {
        FriendId = inFriendId;
    }

    public void OnButtonActionClicked(int inAction)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        string friendId = FriendId;
        JSONObject done = GetFriendInteractiveCahceList()[friendId];
        if (done != null && done.list.Exists(x => x.IntNum == inAction))
        {
            return;
        }
        ManagerConnect.Friend.FriendOmiyage(friendId, (EInteractiveAction)inAction, (JSONObject inResult) =>
        {
            if (ManagerInfo.ServerCallbackCheck(MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning), inResult) == false) return;
            AddCache(friendId, inAction);
        });
    }

    private static void AddCache(string inFriendId, int inAction)
    {
        JSONObject cache = GetFriendInteractiveCahceList();
        if (!cache.HasField(inFriendId))
        {
            cache.AddField(inFriendId, new JSONObject(JSONObject.Type.ARRAY));
        }
        cache[inFriendId].Add(new JSONObject(inAction.ToString()));
        PlayerPrefs.SetString(CacheKey, cache.ToString());
        PlayerPrefs.SetString(CacheDateKey, Util.DateTimeHelper.GetCurrentDate());
        PlayerPrefs.Save();
    }
}
