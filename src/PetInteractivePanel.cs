using UnityEngine;
using UGui;

/// <summary>
/// Interaction with a friend's pet (Friend/Friend_Omiyage). The actions done for each friend are
/// kept in PlayerPrefs: one JSON object, a list of action numbers under each friend's id.
/// </summary>
public class PetInteractivePanel : BaseUiPanel
{
    public const string CacheKey = "FriendInteractiveCache";

    public string FriendId { get; protected set; }

    /// <summary>
    /// The actions done per friend id (an array of numbers each); empty when none is kept.
    /// </summary>
    public static JSONObject GetFriendInteractiveCahceList()
    {
        if (!PlayerPrefs.HasKey(CacheKey))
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
        PlayerPrefs.Save();
    }
}
