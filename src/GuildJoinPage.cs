using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the players asking to join (ConnectGuild.RequestRegisterMember), a line each; an
/// officer agrees or refuses each one.
/// </summary>
public class GuildJoinPage : MonoBehaviour
{
    public Text TextCount;
    public GameObject RegisterContainer;
    public Text RegisterPrefab;

    public List<GuildMemberInfo> Registers { get; protected set; }

    /// <summary>
    /// Whether someone is waiting for an answer (the join tab's hint).
    /// </summary>
    public bool CheckJoinCount
    {
        // False before the first successful Refresh, while Registers is still null, and when the
        // list is empty.
        get { return Registers != null && Registers.Count > 0; }
    }

    public void Refresh()
    {
        ManagerConnect.Guild.RequestRegisterMember((inResult, inResponse) =>
        {
            if (!inResult)
            {
                // A failed request keeps the previous list and lines as they were.
                return;
            }
            // A null list is taken as empty.
            Registers = inResponse.guild ?? new List<GuildMemberInfo>();
            UIHelper.SetText(TextCount, Registers.Count.ToString());
            // The loop indexes Registers by line, so no more lines than registers may come back.
            List<Text> lines = RegisterContainer.GetComponentsInChildren<Text>(RegisterPrefab, Registers.Count);
            for (int i = 0; i < lines.Count; i++)
            {
                GuildMemberInfo register = Registers[i];
                // Every entry must carry ItsPlayerInfo, or building the line throws.
                UIHelper.SetText(lines[i], string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_RegisterLine"), register.ItsPlayerInfo.player_name, register.Level, register.player_id));
            }
        });
    }

    public void OnButtonAgreeClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestAgreeRegister(inPlayerId, (inResult, inResponse) =>
        {
            if (!inResult && inResponse != null)
            {
                ManagerInfo.ShowServerErrorMessage(inResponse.error);
            }
            // The list is reloaded after failure as well as success, so it follows the server
            // either way.
            Refresh();
        });
    }

    public void OnButtonRefuseClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ManagerConnect.Guild.RequestRefuseRegister(inPlayerId, (inResult, inResponse) =>
        {
            if (!inResult && inResponse != null)
            {
                ManagerInfo.ShowServerErrorMessage(inResponse.error);
            }
            Refresh();
        });
    }
}
