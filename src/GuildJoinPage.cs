using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the players asking to join (ConnectGuild.RequestRegisterMember); an officer
/// agrees or refuses each one.
/// </summary>
public class GuildJoinPage : MonoBehaviour
{
    public Text TextCount;

    public List<GuildMemberInfo> Registers { get; protected set; }

    /// <summary>
    /// Whether someone is waiting for an answer (the join tab's hint).
    /// </summary>
    public bool CheckJoinCount
    {
        get { return Registers != null && Registers.Count > 0; }
    }

    public void Refresh()
    {
        ManagerConnect.Guild.RequestRegisterMember((inResult, inResponse) =>
        {
            if (!inResult)
            {
                return;
            }
            Registers = inResponse.guild ?? new List<GuildMemberInfo>();
            UIHelper.SetText(TextCount, Registers.Count.ToString());
        });
    }

    public void OnButtonAgreeClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestAgreeRegister(inPlayerId, (inResult, inResponse) => { Refresh(); });
    }

    public void OnButtonRefuseClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ManagerConnect.Guild.RequestRefuseRegister(inPlayerId, (inResult, inResponse) => { Refresh(); });
    }
}
