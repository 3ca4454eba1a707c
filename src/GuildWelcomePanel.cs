using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// The guild screen of a player without a guild: the search page (ConnectGuild.RequestSearch by
/// name, or the suggested guilds of RequestPetition, and RequestRegister to ask to join one) and
/// the create page.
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
    public GameObject CreatePage;
    public InputField InputSearch;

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
                    Guilds = inResponse.GuildList;
                }
            });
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
                Guilds = inResponse.GuildList;
            }
        });
    }

    public void OnButtonRegisterClicked(int inCuteId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestRegister(inCuteId, (inResult, inResponse) => { });
    }
}
