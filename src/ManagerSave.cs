using System;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// The player's saved state, filled from the sign-in reply and kept up to date by the server
/// replies.
/// </summary>
public class ManagerSave
{
    /// <summary>
    /// The signed-in player. It starts as an empty player so screens shown before sign-in read
    /// empty values instead of failing.
    /// </summary>
    public static unitPlayer Player = new unitPlayer();

    /// <summary>The player's progress flags: events, missions, achievements, battles, album, mixes.</summary>
    public static SaveFlags Flags = new SaveFlags();

    /// <summary>Applies whole blocks of server data (mails, taken items...) to Player.</summary>
    public static GameSave GameSave = new GameSave();

    /// <summary>Set once the sign-in reply has been loaded into the save.</summary>
    public static bool IsReady;

    /// <summary>
    /// Summons a character from its fragments (revision/makeBadge): the spent fragments are taken
    /// off, the reward (the character) is added and shown; inCallback runs when the reward panel
    /// is done, or at once when the request fails.
    /// </summary>
    public static void DoSummon(int inCharacterId, Action inCallback)
    {
        ManagerConnect.Character.RequestSummonCharacter(inCharacterId, (bool inSuccess, ResponseSummonCharacter inResponse) =>
        {
            if (!inSuccess)
            {
                if (inCallback != null)
                    inCallback();
                return;
            }
            LogParam log = new LogParam { Event = string.Empty, Action = "Summon Character", Label = string.Empty, Value = 0 };
            Player.UpdateDestroys(inResponse.destroy, log);
            RewardPanelHelper.UpdatePlayerAndShowPanel(inResponse.reward, log, inCallback);
        });
    }
}
