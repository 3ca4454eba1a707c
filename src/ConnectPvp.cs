/*
 * Sends the PvP requests and keeps the player's saved PvP state in ManagerSave.Player in step with
 * the server's replies. Each method posts a SimpleJson body to a "pvp/..." path through
 * baseConnect.JsonConnectNew and parses the reply, mostly with JsonUtility. A null parse result or
 * a network error reports false with no result and leaves saved state untouched. On success the
 * method first writes the returned values (tickets, score, opponent list, crystals, rank) into the
 * save and only then calls back. RequestPvpInfo fills ManagerSave.Player.PvpInfo, which
 * RequestStartPvp and RequestEndPvp read without a null check.
 */
using System;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;
using UnityEngine;


public class ConnectPvp : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all ConnectPvp instances; Init must set it before any request is made.
	/// </summary>
	private static baseConnect serverConnect;

	public void Init()
	{
		serverConnect = gameObject.GetComponent<baseConnect>();
	}

    /// <summary>
    /// Wraps the team data in a RequestSaveTeamup and serializes it with Util.JsonSerializer;
    /// bShowConnectPanel is passed through to JsonConnectNew, and it is the only PvP request here
    /// that lets the caller choose that flag.
    /// </summary>
    public void RequestSavePvpTeam(TeamsData inNewTeamData, Action<bool, ResponseSaveTeamup> inCallback, bool bShowConnectPanel = true)
    {
        RequestSaveTeamup newRequestSaveTeamup = new RequestSaveTeamup();
        newRequestSaveTeamup.teams = inNewTeamData;
        SimpleJson.JsonObject json = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(newRequestSaveTeamup);

		serverConnect.JsonConnectNew("pvp/teamup", E_ConnectType.Post, json, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseSaveTeamup saveTeamupResult = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSaveTeamup>(inResultJson);

			if (saveTeamupResult == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, null);
				return;
			}

			// The saved PvP teams are replaced only when the reply contains teams, so a success
			// without teams keeps the previous local value.
			if (saveTeamupResult.teams != null)
                ManagerSave.Player.PvpTeams = saveTeamupResult.teams;

			if (inCallback != null)
				inCallback(true, saveTeamupResult);
		}, bShowConnectPanel, string.Empty);
    }
    
    public void RequestPvpInfo(Action<bool, ResponsePvpInfo> inCallback)
    {
		serverConnect.JsonConnectNew("pvp/getinfo", E_ConnectType.Post, new SimpleJson.JsonObject(), (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponsePvpInfo result = JsonUtility.FromJson<ResponsePvpInfo>(inResultJson.ToString());
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, null);
				return;
			}

            // The ticket count is updated before the whole reply is stored as PvpInfo, and later
            // PvP calls read and change this object.
            ManagerSave.Player.UpdateTicket(result.ticket);
            ManagerSave.Player.PvpInfo = result;

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
    }

    public void RequestRefreshOpponent(bool bFree, Action<bool, ResponseRefreshOpponent> inCallback)
    {
        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        // The body encodes the free flag as a number: true sends action 0 and false sends action
        // 1.
        sendJson.Add("action", bFree ? 0 : 1);

		serverConnect.JsonConnectNew("pvp/rebattlelist", E_ConnectType.Post, sendJson, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseRefreshOpponent result = JsonUtility.FromJson<ResponseRefreshOpponent>(inResultJson.ToString());
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, null);
				return;
			}
			
            // Only the opponent list and its cooldown are copied into an existing PvpInfo; if none
            // has been loaded yet, the list is not stored, but the crystal total below is still
            // updated.
            if (ManagerSave.Player.PvpInfo != null)
            {
                ManagerSave.Player.PvpInfo.opp_list = result.opp_list;
                ManagerSave.Player.PvpInfo.opp_list_cd = result.opp_list_cd;
            }

            ManagerSave.Player.PlayerCrystal = result.crystal;

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
    }

    public void RequestStartPvp(PvpOpponent inOpponent, Action<bool, ResponseStartPvp> inCallback)
    {
        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        sendJson.Add("id", inOpponent.EnemyId);
        sendJson.Add("IsFriendshipGame", inOpponent.IsFriendshipGame);

		serverConnect.JsonConnectNew("pvp/startbattle", E_ConnectType.Post, sendJson, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseStartPvp result = JsonUtility.FromJson<ResponseStartPvp>(inResultJson.ToString());
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false,null);
				return;
			}

            ManagerSave.Player.UpdateTicket(result.ticket);

            // The order matters here: LastRank must read the old score from PvpInfo.Score before
            // the score field is overwritten with the new value. For example, with a stored score
            // of 1200 and a reply of 1180, LastRank becomes 1200. PvpInfo must already be set.
            ManagerSave.Player.LastRank = ManagerSave.Player.PvpInfo.Score.score;
            ManagerSave.Player.PvpInfo.score = result.score;

			// Parses the raw reply text again into a JSONObject and attaches it to the result, so
			// the callback receives it alongside the typed fields.
			result.connectResult = new JSONObject(inResultJson.ToString(), -2, false, false);

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
    }

		public void RequestEndPvp(bool bVictory, Action<bool, ResponseStartPvp> inCallback)
    {
        // A defeat is not reported: the callback receives true with a null result right away, and
        // no request is sent.
        if (!bVictory)
        {
            if (inCallback != null)
                inCallback(true, null);
            return;
        }

        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        sendJson.Add("IsVictory", bVictory);

		serverConnect.JsonConnectNew("pvp/reportbattle", E_ConnectType.Post, sendJson, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseStartPvp result = JsonUtility.FromJson<ResponseStartPvp>(inResultJson.ToString());
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false,null);
				return;
			}

            ManagerSave.Player.PvpInfo.score = result.score;
            // The opponent marked as won comes from the battle cache in ManagerTempInfo, so that
            // cache must still hold the opponent of the battle being reported.
            ManagerSave.Player.PvpInfo.SetOpponentWon(ManagerTempInfo.Temp.NewBattleCache.PvpData.EnemyId);
            ManagerSave.Player.PvpInfo.rank = result.rank;

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
    }

    /// <summary>
    /// Requests one page of the ranking; the reply only goes to the caller and is not written into
    /// the save.
    /// </summary>
    public void RequestRankboard(int inPage, Action<bool, ResponseTopData> inCallback)
    {
        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        sendJson.Add("page", inPage);

		serverConnect.JsonConnectNew("pvp/top", E_ConnectType.Post, sendJson, (NetworkError inError, SimpleJson.JsonObject inResultJson) =>
		{
			ResponseTopData result = JsonUtility.FromJson<ResponseTopData>(inResultJson.ToString());
			if (result == null || inError.IsError)
			{
				if (inCallback != null)
					inCallback(false, null);
				return;
			}

			if (inCallback != null)
				inCallback(true, result);
		}, true, string.Empty);
    }
}
