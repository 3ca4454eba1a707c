/*
 * Hosts four pages of character screens (character list, team editing, cosplay, fragments) and
 * switches between them by page index. Refresh must run before the team page is shown: it stores
 * the edit mode and puts a Clone of the player's normal or PvP team into TempTeam, and the team
 * page edits that object. OnPanelClose then sends TempTeam to the server, always in PvP mode and
 * in normal mode only when it is dirty. The save callbacks refresh other open panels. Refresh also
 * clears new-character marks and disables the page buttons of locked systems.
 */
using UnityEngine;

/// <summary>
/// 角色資訊畫面
/// </summary>
public class CharacterInfoPanel : BaseZalviMexPanel
{
    public const int PetTeamId = 3;
    public const string Name = "UGuiPrefabs/CharacterInfoPanel";

    public CharacterPage CharacterPage;
    public BattleTeamPage BattleTeamPage;
    public CharacterCosplayPage CosplayPage;
    public CharacterFragmentPage FragmentPage;

    /// <summary>
    /// 目前顯示中的頁面
    /// </summary>
    public ZalviMex.ECharacterInfoPage Currentpage { get; protected set; }
    /// <summary>
    /// Set by Refresh. It picks which team is cloned into TempTeam and which save request
    /// OnPanelClose sends.
    /// </summary>
    public ZalviMex.eEditorTeamMode EditoTeamMode = ZalviMex.eEditorTeamMode.Normal;

    /// <summary>
    /// 目前正在編輯中的隊伍資料
    /// </summary>
    public ZalviMex.NetworkData.TeamsData TempTeam { get; protected set; }

    public void Refresh(ZalviMex.eEditorTeamMode inMode = ZalviMex.eEditorTeamMode.Normal)
    {
        EditoTeamMode = inMode;
        switch( inMode )
        {
            case ZalviMex.eEditorTeamMode.PvP:
                // The page edits the result of Clone rather than PvpTeams itself, and changes
                // reach the server only through OnPanelClose.
                TempTeam = ManagerSave.Player.PvpTeams.Clone();
                break;
            case ZalviMex.eEditorTeamMode.Normal:
            default:
                TempTeam = ManagerSave.Player.PlayerTeams.Clone();
                // 教學中修改成從第一組開始
                var lvTutorialManager = Util.FrameworkManager.GetFramework<TutorialManager>();
                // While the edit-team tutorial is unfinished, editing is forced onto the first
                // team and that team is reset for the tutorial.
                if( !lvTutorialManager.IsTutorialFinished( E_TutorialFlag.EditTeam ) )
                {
                    TempTeam.team_index = 0;
                    TempTeam.CurrentTeam.ResetForTutorial();
                }
                break;
        }

        // 清除新角色標記
        if( ManagerSave.Player.NewCharacters.Count > 0 )
        {
            // Clears the saved marks first, so the inspect panel, if one is open, redraws from the
            // cleared state.
            ManagerSave.Player.ClearNewCharacter();
            var inspectPanle = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
            if( inspectPanle != null )
            {
                inspectPanle.RefreshNewCharacter();
            }
        }

        // 檢查系統開放
        if( SystemSwitchHelper.IsLock( eSystemSwitchType.FragmentSystem ) )
        {
            // The page enum value doubles as the button index. This method only disables buttons
            // and does not turn them back on.
            MainBoardUi.SetPageButtonInteractive( (int)ZalviMex.ECharacterInfoPage.Fragment, false );
        }

        if( SystemSwitchHelper.IsLock( eSystemSwitchType.Cosplay ) )
        {
            MainBoardUi.SetPageButtonInteractive( (int)ZalviMex.ECharacterInfoPage.Cosplay, false );
        }
    }

    protected override void ParticleRendererResort()
    {
    }

    /// <summary>
    /// Gives the panel canvas the next order and reserves one more, then gives the cosplay page the
    /// order after that. For example, inLastOrder 10 gives canvas 11, skips 12, gives cosplay 13
    /// and returns 13. FragmentPage must be assigned, because it is read without a null check.
    /// </summary>
    public override int AddSortOrder( int inLastOrder )
    {
        PanelCanvas.sortingOrder = ( inLastOrder = ( inLastOrder + 1 ) );

        ++inLastOrder;
        foreach( var lvUpgradeUi in FragmentPage.InfoUi.Upgrades )
        {
            if( lvUpgradeUi != null && lvUpgradeUi.UpgradeVfx != null )
            {
                UGui.CanvasControl.ParticleRendererResort( lvUpgradeUi.UpgradeVfx.gameObject, PanelCanvas, 1 );
            }
        }

        if( CosplayPage != null )
            CosplayPage.AddSortingLayer( inLastOrder = ( inLastOrder + 1 ) );

        return inLastOrder;
    }

    /// <summary>
    /// Activates only the page that matches the index and then refreshes that page. The team page
    /// receives TempTeam, so Refresh must have run first. Currentpage is updated last.
    /// </summary>
    protected override void OnPageShow( int inPageIndex )
    {
        var lvPage = ( ZalviMex.ECharacterInfoPage )inPageIndex;
        UGui.UIHelper.SetActive( CharacterPage, lvPage == ZalviMex.ECharacterInfoPage.Character );
        UGui.UIHelper.SetActive( BattleTeamPage, lvPage == ZalviMex.ECharacterInfoPage.TeamUp );
        UGui.UIHelper.SetActive( CosplayPage, lvPage == ZalviMex.ECharacterInfoPage.Cosplay );
        UGui.UIHelper.SetActive( FragmentPage, lvPage == ZalviMex.ECharacterInfoPage.Fragment );

        switch( lvPage )
        {
            case ZalviMex.ECharacterInfoPage.TeamUp:
                BattleTeamPage.Refresh( TempTeam, EditoTeamMode, PanelCanvas );
                break;

            case ZalviMex.ECharacterInfoPage.Character:
                CharacterPage.Refresh( PanelCanvas );
                break;

            case ZalviMex.ECharacterInfoPage.Fragment:
                FragmentPage.Refresh();
                break;

            case ZalviMex.ECharacterInfoPage.Cosplay:
                CosplayPage.Refresh();
                break;
        }

        Currentpage = lvPage;
    }
	
	/// <summary>
	/// Starts the save request for the current mode and then closes the panel straight away. The
	/// callbacks run later, after the panel has closed.
	/// </summary>
	protected override void OnPanelClose()
	{
        switch( EditoTeamMode )
        {
            case ZalviMex.eEditorTeamMode.PvP:
                ManagerConnect.PvpConnect.RequestSavePvpTeam( TempTeam, ( inResult, inResponse ) =>
                {
                    var lvPanel = UGui.CanvasControl.Instance.FindPanel<UGui.PvpPreparePanel>();
                    if( lvPanel != null )
                    {
                        lvPanel.RefreshTeamUI();
                    }
                }, true );
                break;

            case ZalviMex.eEditorTeamMode.Normal:
            default:
                // A clean team skips the network request and refreshes the mission page directly.
                if( TempTeam.IsDirty )
                {
                    ManagerConnect.Revision.RequestSaveTeamup( TempTeam, ( inResult, inResponse ) =>
                    {
                        var inspectPanel = UGui.CanvasControl.Instance.FindPanel<UGui.InspectPanel>();
                        if( inspectPanel != null )
                        {
                            inspectPanel.Refresh( true );
                        }
                        if( UGui.MainGameBasePanel.Instance != null )
                            UGui.MainGameBasePanel.Instance.SetTeamMembers( ManagerSave.Player.PlayerTeams.CurrentTeam.members );

                        ResetMissionPage();
                    } );
                }
                else
                {
                    ResetMissionPage();
                }
                break;
        }

		// Runs without waiting for either save request to answer.
		base.ClosePanel( null );
	}

    private void ResetMissionPage()
    {
        // Searches the scene for a PrepareMissionPage. Nothing happens when none is found.
        var prepareMissionPage = GameObject.FindObjectOfType<UGui.PrepareMissionPage>();
        if( prepareMissionPage != null )
        {
            prepareMissionPage.Refresh();
        }
    }

    public void SetTeamFocus( int inIdx )
    {
        if( BattleTeamPage != null )
            BattleTeamPage.SetFocusSlot( inIdx );
    }

    /// <summary>
    /// 角色碎片數量更新時
    /// </summary>
    public void OnRenewCharacterFragment()
    {
        // The hint on the fragment page button follows the CharacterFragmentUseable flag, indexed
        // by the enum value.
        this.MainBoardUi.PageButtons[ (int)ZalviMex.ECharacterInfoPage.Fragment ].SetPageButtonHintActive( ManagerSave.Player.CharacterFragmentUseable );
    }

    /// <summary>
    /// 設定コスプレ頁籤Focus到特定的角色資訊
    /// </summary>
    /// <param name="inId"></param>
    public void SetCosplayFocus( int inId )
    {
        // Ignored when no cosplay page is assigned.
        if( CosplayPage == null )
        {
            return;
        }

        CosplayPage.SetFocusCharacter( inId );
    }
}
