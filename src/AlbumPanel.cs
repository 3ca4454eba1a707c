/*
 * Shows one of four album pages, chosen by the page index the base panel passes in. OnPageShow
 * casts that index to eAlbumPage, activates only the matching child page and then refreshes it.
 * BeforeOpen recomputes the album "new" state through AlbumHelper before the panel opens.
 * RenewTeamCombo toggles the hint on the main board's page button at index 2.
 */
using UGui;
public class AlbumPanel : BaseZalviMexPanel
{
    public enum eAlbumPage
    {
        Wiki = 0,
        Story = 1,
        TeamCombo = 2,
        Character = 3,
    }

    public const string Name = "UGuiPrefabs/AlbumPanel";

    #region UI Element

    public AlbumCharacterPage CharacterPage;
    public AlbumCharComboPage ComboPage;
    public AlbumStoryPage StoryPage;
    public AlbumWikiPage WikiPage;

    #endregion

    #region Properties

    public eAlbumPage Currentpage { get; protected set; }
    #endregion

    #region Override

    public override void BeforeOpen()
    {
        ZalviMex.AlbumHelper.RefreshAlbumNew();
    }

    /// <summary>
    /// The index is cast without a range check. A value outside 0–3 matches none of the four pages,
    /// so all four are deactivated, and the default branch still refreshes CharacterPage.
    /// </summary>
    protected override void OnPageShow(int inPageIndex)
    {
        Currentpage = (eAlbumPage)inPageIndex;

        // 啟動遊戲介面
        UIHelper.SetActive(CharacterPage, Currentpage == eAlbumPage.Character);
        UIHelper.SetActive(ComboPage, Currentpage == eAlbumPage.TeamCombo);
        UIHelper.SetActive(StoryPage, Currentpage == eAlbumPage.Story);
        UIHelper.SetActive(WikiPage, Currentpage == eAlbumPage.Wiki);

        // 更新介面
        switch (Currentpage)
        {
            case eAlbumPage.Wiki:
                WikiPage.Refresh();
                break;
            case eAlbumPage.Story:
                StoryPage.Refresh();
                break;
            case eAlbumPage.TeamCombo:
                ComboPage.Refresh();
                break;
            case eAlbumPage.Character:
            default:
                // The Character page always opens on its Pet sub-page, whichever sub-page was
                // shown before.
                CharacterPage.Refresh(eAlbumCharacterPage.Pet);
                break;
        }
    }

    protected override void OnPanelClose()
    {
        ClosePanel(null);
    }

    #endregion

    #region Public Method

    public void RenewTeamCombo(bool bActive)
    {
        // Index 2 is the same value as eAlbumPage.TeamCombo.
        MainBoardUi.PageButtons[2].SetPageButtonHintActive(bActive);
    }

    #endregion
}
