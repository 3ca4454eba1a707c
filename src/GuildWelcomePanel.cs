using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// The guild screen of a player without a guild: the search page (the guilds with room of
/// ConnectGuild.RequestPetition, or those whose name holds the text of RequestSearch; a line each,
/// and RequestRegister to ask to join one by its number) and the create page (GuildCreatePage).
/// </summary>
public class GuildWelcomePanel : BaseZalviMexPanel
{
    /// <summary>
    /// Page indices of SetDefaultPage.
    /// </summary>
    public enum eGuildWelcomePage
    {
        Search,
        Create,
    }

    public GameObject SearchPage;
    public GuildCreatePage CreatePage;
    public InputField InputSearch;
    public GameObject GuildContainer;
    public Text GuildPrefab;

    public List<GuildNetworkData> Guilds { get; protected set; }

    protected override void OnPageShow(int inPageIndex)
    {
        var page = (eGuildWelcomePage)inPageIndex;
        UIHelper.SetActive(SearchPage, page == eGuildWelcomePage.Search);
        UIHelper.SetActive(CreatePage, page == eGuildWelcomePage.Create);
        if (page == eGuildWelcomePage.Search)
        {
            ManagerConnect.Guild.RequestPetition((inResult, inResponse) =>
            {
                if (inResult)
                {
                    ShowGuilds(inResponse.GuildList);
                }
            });
        }
        else if (CreatePage != null)
        {
            CreatePage.Refresh();
        }
    }

    public void OnButtonSearchClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        string name = InputSearch != null ? InputSearch.text : string.Empty;
        ManagerConnect.Guild.RequestSearch(name, (inResult, inResponse) =>
        {
            if (inResult)
            {
                ShowGuilds(inResponse.GuildList);
            }
        });
    }

    /// <summary>
    /// Asks to join the guild of that number; its line is marked once the server took the request.
    /// </summary>
    public void OnButtonRegisterClicked(int inCuteId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestRegister(inCuteId, (inResult, inResponse) =>
        {
            if (inResult && Guilds != null)
            {
                ShowGuilds(Guilds);
            }
            else if (!inResult && inResponse != null)
            {
                ManagerInfo.ShowServerErrorMessage(inResponse.error);
            }
        });
    }

    /// <summary>
    /// One line per guild: its number, name, leader and member count, and whether the player asked
    /// to join it.
    /// </summary>
    void ShowGuilds(List<GuildNetworkData> inGuilds)
    {
        Guilds = inGuilds;
        List<Text> lines = GuildContainer.GetComponentsInChildren<Text>(GuildPrefab, Guilds.Count);
        for (int i = 0; i < lines.Count; i++)
        {
            GuildNetworkData guild = Guilds[i];
            string line = string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_GuildLine"), guild.Uuid, guild.CuteName, guild.LeaderName, guild.DisplayCount);
            if (ManagerSave.Player.GuildInfo.IsAlreadyApply(guild.Uuid))
            {
                line += " " + LocalizeManager.Instance.GetMessage("GuildPanel_Applied");
            }
            UIHelper.SetText(lines[i], line);
        }
    }
}
