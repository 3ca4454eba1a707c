/*
 * Sends character requests through the shared baseConnect that Init sets: summon, training,
 * training reset, interaction and renaming. Each method serializes a typed request, posts it with
 * JsonConnectNew and reports success as a bool together with the typed response. Summon and the
 * two training calls only pass the server reply on. RequestInteractive and RequestChangeName also
 * write the result into ManagerSave.Player and the matching character before the callback.
 * RequestInteractive computes before-and-after differences for counts, mood, level and experience,
 * and GALog turns positive differences into analytics events.
 */
using System;
using Util;

using Obrivel;
using ZalviMex;
using SimpleJson;
using ZalviMex.NetworkData;

using UnityEngine;
public class ConnectCharacter : MonoBehaviour 
{
	/// <summary>
	/// Static and null until Init runs; every request method relies on it being set.
	/// </summary>
	static baseConnect serverConnect;
	
	/// <summary>
	///  Gets the server connection component
	/// </summary>
	public void Init()
	{
		serverConnect= gameObject.GetComponent<baseConnect>();
	}
	
	/// <summary>
	/// Summon character
	/// </summary>
	/// <param name="inCharacterId"></param>
	/// <param name="inCallback"></param>
	public void RequestSummonCharacter(int inCharacterId, Action<bool, ResponseSummonCharacter> inCallback)
	{
		var jsonData = new RequestSummonCharacter(){id=inCharacterId};
		var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(jsonData);
		
		// The endpoint path is used as it stands, and the request body carries only the character
		// id.
		serverConnect .JsonConnectNew("revision/makeBadge", E_ConnectType.Post, jsonValue,
							(NetworkError inError, JsonObject inResultJson)=>
							{
								ResponseSummonCharacter resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSummonCharacter>(inResultJson);
								// On failure the deserialized result, which may be null, is still
								// handed back together with false.
								if(resultData==null || inError.IsError)
								{
									if(inCallback!=null)
										inCallback(false, resultData);
									return;
								}
								
								if(inCallback!=null)
									inCallback(true, resultData);
							}, true);
	}

    public void RequestTrainingCharacter(int inCharacterId, eCharacterTrainingAction inAction, Action<bool, ResponseTrainingCharacter> inCallback)
    {
        // The training action enum is sent as its integer value.
        var jsonData = new RequestTrainingCharacter() { id = inCharacterId, action = (int)inAction };
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(jsonData);

        serverConnect.JsonConnectNew("character/teaching", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                ResponseTrainingCharacter resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTrainingCharacter>(inResultJson);
                                if (resultData == null || inError.IsError)
                                {
                                    if (inCallback != null)
                                        inCallback(false, resultData);
                                    return;
                                }

                                if (inCallback != null)
                                    inCallback(true, resultData);
                            }, true);
    }

    public void RequestTrainingReset(int inCharacterId, eCharacterTrainingAction inAction, Action<bool, ResponseTrainingReset> inCallback)
    {
        // The reset request has the same shape as the training one (id plus integer action) but
        // goes to a different endpoint.
        var jsonData = new RequestTrainingReset() { id = inCharacterId, action = (int)inAction };
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(jsonData);

        serverConnect.JsonConnectNew("character/forgotten", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                ResponseTrainingReset resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTrainingReset>(inResultJson);
                                if (resultData == null || inError.IsError)
                                {
                                    if (inCallback != null)
                                        inCallback(false, resultData);
                                    return;
                                }

                                if (inCallback != null)
                                    inCallback(true, resultData);
                            }, true);
    }

    public void RequestInteractive(EInteractiveAction inAction, unitCharacter inTarget, int inScore, Action<bool, ResponseInteractive> inCallback)
    {
        // inTarget must not be null, because its DataID is read while the request is built. The
        // response later identifies the character by character_id, not by this object.
        var jsonData = new ReqeustInteractive() { action = (int)inAction, character_id = inTarget.DataID, score = inScore };
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(jsonData);

        serverConnect.JsonConnectNew("character/interactive", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                ResponseInteractive resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseInteractive>(inResultJson);
                                if (resultData == null || inError.IsError)
                                {
                                    if (inCallback != null)
                                        inCallback(false, resultData);
                                    return;
                                }

                                ePetAction petAction = ePetAction.None;
                                ePetAction petActionReward = ePetAction.None;

                                // Each case measures how far the server's count moved from the
                                // locally saved one before saving the new count. For example, a
                                // saved WalkCount of 3 and a reply amount of 5 give AmountDiff 2.
                                // The subtraction comes before the Update call so that it compares
                                // against the old value.
                                switch (resultData.Action)
                                {
                                    case EInteractiveAction.Walk:
                                        resultData.AmountDiff = resultData.amount - ManagerSave.Player.InteractiveData.WalkCount;
                                        ManagerSave.Player.UpdateWalkCount(resultData.amount);

                                        // Only walking stores a cooldown time from the reply.
                                        ManagerSave.Player.InteractiveData.SetWalkCdTime(resultData.time);

                                        petAction = ePetAction.DoWalk;
                                        petActionReward = ePetAction.WalkReward;
                                        break;
                                    case EInteractiveAction.Feed:
                                        resultData.AmountDiff = resultData.amount - ManagerSave.Player.InteractiveData.FeedCount;
                                        ManagerSave.Player.UpdateFeedCount(resultData.amount);
                                        petAction = ePetAction.DoFeed;
                                        petActionReward = ePetAction.FeedReward;
                                        break;
                                    case EInteractiveAction.Award:
                                        resultData.AmountDiff = resultData.amount - ManagerSave.Player.InteractiveData.AwardCount;
                                        ManagerSave.Player.UpdateAwardCount(resultData.amount);
                                        petAction = ePetAction.DoAward;
                                        petActionReward = ePetAction.AwardReward;
                                        break;
                                    // Any other action leaves the counts untouched and both pet
                                    // actions at None, so the later log and reward entries use
                                    // None.
                                    default:
                                        break;
                                }

                                // The reset time is saved for every successful reply, whatever the
                                // action.
                                ManagerSave.Player.InteractiveData.SetResetTime(resultData.retime);

                                // The character is looked up in the save by the id in the reply.
                                // If it is missing, the mood, level and experience diffs are not
                                // computed here, and GALog logs nothing.
                                unitCharacter tmpCharacter = ManagerSave.Player.FindCharacter(resultData.character_id);
                                if (tmpCharacter != null)
                                {
                                    // Each diff is the server value minus the local value, taken
                                    // before the local field is overwritten. A mood of 40 rising
                                    // to 55 gives MoodDiff 15. Exp is copied without a diff.
                                    resultData.MoodDiff = resultData.character_mood - tmpCharacter.MoodValue;
                                    tmpCharacter.MoodValue = resultData.character_mood;

                                    resultData.LevelDiff = resultData.character_lv - tmpCharacter.Level;
                                    tmpCharacter.Level = resultData.character_lv;

                                    resultData.TotalExpDiff = resultData.character_totalexp - tmpCharacter.TotalExp;
                                    tmpCharacter.TotalExp = resultData.character_totalexp;
                                    tmpCharacter.Exp = resultData.character_exp;

                                    // GA log event
                                    Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), petAction.ToString(), tmpCharacter.Name , resultData.amount);
                                }

                                // The reward log uses the reward-flavoured pet action chosen in
                                // the switch.
                                if (resultData.reward != null)
                                    ManagerSave.Player.UpdateReward(resultData.reward, new LogParam() { Event = string.Empty, Action = petActionReward.ToString(), Label = string.Empty, Value = 0 });

                                // GALog runs after all fields are updated and reads the diffs set
                                // above.
                                GALog(petAction, resultData , tmpCharacter);

                                if (inCallback != null)
                                    inCallback(true, resultData);
                            }, true);
    }

    /// <summary>
    /// On success the callback gets the saved character object with its new name. On an error or an
    /// unknown id it gets (false, null).
    /// </summary>
    public void RequestChangeName(RequestChangeName request , Action<bool , unitCharacter> inCallback)
    {
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
        serverConnect.JsonConnectNew("character/changeName", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                // The lookup happens when the reply arrives. A character that is
                                // not in the save at that point makes the call fail, even after a
                                // server success.
                                unitCharacter tmpCharacter = ManagerSave.Player.FindCharacter(request.id);
                                if (inError.IsError || tmpCharacter == null)
                                {
                                    if (inCallback != null)
                                        inCallback(false, null);
                                    return;
                                }
                                // The reply is converted to the JSONObject type so that
                                // UpdatePlayerValues can apply any player fields it contains.
                                JSONObject PlayerValue = Util.JsonHelper.JsonObjectToJSONObject(inResultJson);
                                ManagerSave.Player.UpdatePlayerValues(PlayerValue);

                                // The ticket count is refreshed only when the reply has a ticket
                                // field; the reply is then reparsed as ResponseUseTicket.
                                if (PlayerValue.HasField("ticket"))
                                {
                                    var resultData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseUseTicket>(inResultJson);
                                    if(resultData != null)
                                        ManagerSave.Player.UpdateTicket(resultData.ticket);
                                }

                                // The new name comes from the request, not from the reply.
                                tmpCharacter.CustomName = request.name;
                                if (inCallback != null)
                                    inCallback(true, tmpCharacter);
                            }, true);

    }

    /// <summary>
    /// Logs experience and mood gains from an interaction to analytics. Nothing is logged for a
    /// missing character or when TotalExpDiff is not positive, so a mood gain with no experience
    /// gain goes unrecorded.
    /// </summary>
    private void GALog(ePetAction inAction , ResponseInteractive inResponse , unitCharacter inCharacter)
    {
        if (inCharacter == null)
            return;

        if (inResponse.TotalExpDiff > 0)
        {
            ePetAction getAwardExpGA = ePetAction.GetAwardExp;
            ePetAction getAwardMoodGA = ePetAction.GetAwardMood;

            // Picks the event names per action. The defaults equal the Award pair, so an unlisted
            // action is logged under the award names.
            switch (inResponse.Action)
            {
                case EInteractiveAction.Walk:
                    getAwardExpGA = ePetAction.GetWalkExp;
                    getAwardMoodGA = ePetAction.GetWalkMood;
                    break;
                case EInteractiveAction.Feed:
                    getAwardExpGA = ePetAction.GetFeedExp;
                    getAwardMoodGA = ePetAction.GetFeedMood;
                    break;
                case EInteractiveAction.Award:
                    getAwardExpGA = ePetAction.GetAwardExp;
                    getAwardMoodGA = ePetAction.GetAwardMood;
                    break;
                default:
                    break;
            }

            if (inResponse.TotalExpDiff > 0)
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), getAwardExpGA.ToString(), inCharacter.Name , inResponse.TotalExpDiff);
            if (inResponse.MoodDiff > 0)
                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), getAwardMoodGA.ToString(), inCharacter.Name , inResponse.MoodDiff);
        }
    }

}
