using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the members (ConnectGuild.RequestMyMember): a line each with name, position and
/// donation, and the guild's chat (GuildChatPage). The leader sets a member's position
/// (RequestEditorClass) or hands the lead on (RequestAppoint); the leader and vice leader send a
/// member away (RequestKick); anyone leaves (RequestLeave).
/// </summary>
public class GuildMemberPage : MonoBehaviour
{
    public Text TextCount;
    public GameObject MemberContainer;
    public Text MemberPrefab;
    public GuildChatPage ChatPage;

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
            UIHelper.SetText(TextCount, ManagerSave.Player.GuildInfo.MyGuild.DisplayCount);
            List<Text> lines = MemberContainer.GetComponentsInChildren<Text>(MemberPrefab, Members.Count);
            for (int i = 0; i < lines.Count; i++)
            {
                GuildMemberInfo member = Members[i];
                UIHelper.SetText(lines[i], string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_MemberLine"), member.ItsPlayerInfo.player_name,
                    LocalizeManager.Instance.GetMessage("GuildPosition_" + member.ClassType), member.Donation, member.player_id));
            }
        });
        if (ChatPage != null)
        {
            ChatPage.Refresh();
        }
    }

    /// <summary>Sets the member's position (eGuildMemberClass: 1 member, 2 vice leader).</summary>
    public void OnButtonClassClicked(string inPlayerId, int inClass)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestEditorClass(inPlayerId, (eGuildMemberClass)inClass, (inResult, inResponse) =>
        {
            if (inResult)
            {
                Refresh();
            }
            else if (inResponse != null)
            {
                ManagerInfo.ShowServerErrorMessage(inResponse.error);
            }
        });
    }

    /// <summary>Hands the lead to that member, after the player agrees.</summary>
    public void OnButtonResignClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("GuildPanel_ResignCheck"), inOk =>
        {
            if (!inOk)
            {
                return;
            }
            ManagerConnect.Guild.RequestAppoint(inPlayerId, (inResult, inResponse) =>
            {
                if (inResult)
                {
                    Refresh();
                }
                else if (inResponse != null)
                {
                    ManagerInfo.ShowServerErrorMessage(inResponse.error);
                }
            });
        });
    }

    /// <summary>Sends the member away, after the player agrees.</summary>
    public void OnButtonKickClicked(string inPlayerId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("GuildPanel_KickCheck"), inOk =>
        {
            if (!inOk)
            {
                return;
            }
            ManagerConnect.Guild.RequestKick(inPlayerId, (inResult, inResponse) =>
            {
                if (inResult)
                {
                    Refresh();
                }
                else if (inResponse != null)
                {
                    ManagerInfo.ShowServerErrorMessage(inResponse.error);
                }
            });
        });
    }

    /// <summary>Leaves the guild, after the player agrees; the guild screen closes and the guild is asked for again.</summary>
    public void OnButtonLeaveClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("GuildPanel_LeaveCheck"), inOk =>
        {
            if (!inOk)
            {
                return;
            }
            ManagerConnect.Guild.RequestLeave(inResult =>
            {
                if (!inResult)
                {
                    return;
                }
                CanvasControl.Instance.HidePanel<GuildHomePanel>();
                GuildHelper.RequestMyGuild(() =>
                {
                    InspectPanel inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
                    if (inspect != null)
                    {
                        inspect.RefreshGuild();
                    }
                });
            });
        });
    }
}
