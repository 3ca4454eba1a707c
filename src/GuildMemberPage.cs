using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the members (ConnectGuild.RequestMyMember).
/// </summary>
public class GuildMemberPage : MonoBehaviour
{
    public Text TextCount;

    public List<GuildMemberInfo> Members { get; protected set; }

    public void Refresh()
    {
        ManagerConnect.Guild.RequestMyMember((inResult, inResponse) =>
        {
            if (!inResult)
            {
                return;
            }
            Members = inResponse.guild;
            UIHelper.SetText(TextCount, Members.Count.ToString());
        });
    }
}
