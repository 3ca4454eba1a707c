/*
 * Lists the player's characters and shows the details of the focused one, along with a row of
 * frisbee material slots. Refresh rebuilds the list from the saved characters. It keeps the
 * previous focus, or falls back to the first icon, then wires up the icon click callback and
 * selects the last frisbee slot. Clicking an icon changes the focus and redraws CharacterInfoUI
 * with a fresh stat baseline. The detail and rename buttons open other panels for the focused
 * character.
 */
using ZalviMex;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 角色頁面
/// </summary>
public class CharacterPage : MonoBehaviour
{
    public CharacterInfoUI InfoUi;
    public CharacterListUI CharacterListUi;
    public Button ButtonDetail;
    public Image ImageButtonDetail;

    public Text TextFrisbeInfo;
    public List<GameObject> FocusFrisbeList;
    public List<Text> TextFrisbeList;
    public Button ButtonUpgrade;

    public unitCharacter FocusCharacter { get; protected set; }
    public CharacterIcon FocusIcon { get { return CharacterListUi.FocusIcon; } }

    /// <summary>
    /// Holds item IDs matched by index to FocusFrisbeList and TextFrisbeList, so it needs at least
    /// as many entries as FocusFrisbeList.
    /// </summary>
    public List<int> FrisbeItemIdList = new List<int>() { 0, 0, 0 };

    public void SetPageColor( Color inColor )
    {
        UIHelper.SetColor( ImageButtonDetail, inColor );
    }

    public void Refresh( Canvas inCanvas )
    {
        CharacterListUi.Refresh( null );
        CharacterListUi.Resort( inCanvas );

        // Keeps the earlier focus across refreshes. If that character is no longer listed,
        // SetFocus finds no icon, but the info panel still shows the character.
        if( FocusCharacter != null )
        {
            CharacterListUi.SetFocus( FocusCharacter );
            RefreshCharacterInfo( FocusCharacter, true );
        }
        else if( CharacterListUi.Icons == null || CharacterListUi.Icons.Count <= 0 )
        {
            // With no icons, the detail button is disabled and FocusCharacter stays null.
            UIHelper.SetInteractable( ButtonDetail, false );
        }
        else
        {
            UIHelper.SetInteractable( ButtonDetail, true );
            FocusCharacter = CharacterListUi.Icons[0].Character;
            CharacterListUi.SetFocus( FocusCharacter );
            RefreshCharacterInfo( FocusCharacter, true );
        }

        // Wired after the initial focus, so the programmatic focus above does not trigger
        // OnCharacterIconClicked.
        CharacterListUi.OnIconSelectedCallback = OnCharacterIconClicked;

        // Selects the last frisbee slot by default, so FocusFrisbeList must not be empty.
        RefreshFrisbeInfo( FocusFrisbeList[FocusFrisbeList.Count - 1] );
    }

    public void RefreshCharacterInfo( unitCharacter inCharacter, bool inReset = false )
    {
        if( InfoUi != null )
            InfoUi.Refresh( inCharacter, inReset );
    }

    /// <summary>
    /// 刷新Focus
    /// </summary>
    public void RefreshFocus()
    {
        if( FocusIcon != null )
            FocusIcon.Refresh( FocusCharacter );

        // Passes reset so the diff labels clear after the icon and info are redrawn.
        RefreshCharacterInfo( FocusCharacter, true );
    }

    public void OnButtonDetailClicked()
    {
        UIAudioHelper.Play( eAudioType.Enter );
        // The click sound plays even when nothing is focused.
        if( FocusCharacter == null )
            return;
        var lvPanel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>( "UGuiPrefabs/CharacterDetailPanel" );
        lvPanel.Refresh( FocusCharacter, ManagerSave.Player.Characters );
    }

    public void OnButtonChangeNameClicked()
    {
        UIAudioHelper.Play( eAudioType.Enter );
        if( FocusCharacter == null )
            return;

        var lvPanel = CanvasControl.Instance.ShowPanel<ChangeNickNamePanel>( "UGuiPrefabs/ChangeNickNamePanel" );
        lvPanel.Refresh( FocusCharacter );
    }

    private void OnCharacterIconClicked( CharacterIcon inIcon )
    {
        UIAudioHelper.Play( eAudioType.Select );
        FocusCharacter = inIcon.Character;
        RefreshCharacterInfo( FocusCharacter, true );
    }

    /// <summary>
    /// 點選飛盤
    /// </summary>
    public void OnFrisbeClicked( GameObject inFocus )
    {
        UIAudioHelper.Play( eAudioType.Select );
        RefreshFrisbeInfo( inFocus );
    }

    /// <summary>
    /// 刷新飛盤
    /// </summary>
    /// <param name="inFocus"></param>
    private void RefreshFrisbeInfo( GameObject inFocus )
    {
        for( int i = 0; i < FocusFrisbeList.Count; i++ )
        {
            // Only the slot matching inFocus stays active. Only that slot's material sets
            // TextFrisbeInfo.
            bool lvActive = FocusFrisbeList[i] == inFocus;
            UIHelper.SetActive( FocusFrisbeList[i], lvActive );

            baseMaterial lvMaterial = ManagerData.GameData.GetMaterial( FrisbeItemIdList[i] );
            if( lvActive )
            {

                // Uses the material's own description when it has a nonzero ID and a non-empty
                // description, and the localized "Label_Working" text otherwise.
                if( lvMaterial.ID != 0 && lvMaterial.Description != string.Empty )
                {

                    UIHelper.SetText( TextFrisbeInfo, lvMaterial.Description );
                }
                else
                {
                    UIHelper.SetText( TextFrisbeInfo, LocalizeManager.Instance.GetMessage( "Label_Working" ) );
                }
            }

            unitMaterial lvUnitMaterial = ManagerSave.Player.FindMaterial( FrisbeItemIdList[i] );
            if( lvUnitMaterial != null )
            {
                // In either branch the upgrade button is left non-interactable.
                UIHelper.SetInteractable( ButtonUpgrade, false );
                // Shows the owned count, such as "x3", or "x0" when the player has none of the
                // material.
                UIHelper.SetText( TextFrisbeList[i], "x" + lvUnitMaterial.Count );
            }
            else
            {
                UIHelper.SetInteractable( ButtonUpgrade, false );
                UIHelper.SetText( TextFrisbeList[i], "x" + 0 );
            }

        }

    }
}
