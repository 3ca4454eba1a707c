using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The player's biscuits (stamina) and the time left until the next one (ManagerMain's
/// BiscuitTime). When the wait ends, the server is asked for the new count (CheckBicket).
/// </summary>
public class BiscuitUI : MonoBehaviour
{
    public Text TextCount;
    public Text TextCountdown;

    // Whether the last shown countdown was still running, so the server is asked once per wait.
    private bool _waiting;

    /// <summary>
    /// The biscuits the client knows the player holds.
    /// </summary>
    public static int ClientBiscuitCount()
    {
        return ManagerSave.Player.PlayerBiscuit;
    }

    /// <summary>
    /// mm:ss until the next biscuit; empty when none is on its way.
    /// </summary>
    public static string BiscuitCountdownString
    {
        get
        {
            if (ManagerMain.GameMain == null)
            {
                return string.Empty;
            }
            int seconds = Util.DateTimeHelper.GetLeftSeconds(ManagerMain.GameMain.BiscuitTime);
            return seconds > 0 ? Util.DateTimeHelper.SecondsToMinuteString(seconds) : string.Empty;
        }
    }

    void OnEnable()
    {
        InvokeRepeating("UpdateCountdown", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateCountdown");
    }

    private void UpdateCountdown()
    {
        UIHelper.SetText(TextCount, ClientBiscuitCount().ToString());
        string countdown = BiscuitCountdownString;
        UIHelper.SetText(TextCountdown, countdown);

        bool waiting = !string.IsNullOrEmpty(countdown);
        if (_waiting && !waiting && ManagerMain.GameMain != null)
        {
            ManagerMain.GameMain.CheckBicket(() => { UIHelper.SetText(TextCount, ClientBiscuitCount().ToString()); });
        }
        _waiting = waiting;
    }
}
