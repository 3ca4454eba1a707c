using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Team page of the team editor: the members of the team being edited (a copy held by
/// CharacterInfoPanel, saved when the panel closes), one of the battle teams at a time. A
/// character picked in the list goes into the focused slot; a slot's buttons make its member the
/// leader or open its equipment.
/// </summary>
public class BattleTeamPage : MonoBehaviour
{
    /// <summary>
    /// The member slots, BattleTeamData.MemberCount of them, and their members' names.
    /// </summary>
    public List<TeamSlotUI> Slots;
    public List<Text> TextMembers;
    public List<GameObject> FocusMarks;
    public Text TextTeamIndex;
    public TeamInfoUI TeamInfoUi;
    public CharacterListUI CharacterListUi;

    public TeamsData Team { get; protected set; }
    public ZalviMex.eEditorTeamMode Mode { get; protected set; }
    public Canvas PanelCanvas { get; protected set; }
    public int FocusSlot { get; protected set; }

    public void Refresh(TeamsData inTeam, ZalviMex.eEditorTeamMode inMode, Canvas inPanelCanvas)
    {
        Team = inTeam;
        Mode = inMode;
        PanelCanvas = inPanelCanvas;
        if (CharacterListUi != null)
        {
            CharacterListUi.OnIconSelectedCallback = OnCharacterIconClicked;
        }
        RefreshTeam(true);
    }

    /// <summary>
    /// Page buttons of the battle teams.
    /// </summary>
    public void OnButtonTeamClicked(int inTeamIndex)
    {
        if (Team == null)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Select);
        Team.SetCurrentTeam(inTeamIndex);
        RefreshTeam(true);
    }

    public void OnSlotClicked(int inSlot)
    {
        UIAudioHelper.Play(eAudioType.Select);
        SetFocusSlot(inSlot);
    }

    public void SetFocusSlot(int inSlot)
    {
        FocusSlot = inSlot;
        for (int i = 0; Slots != null && i < Slots.Count; i++)
        {
            Slots[i].Focus = i == inSlot;
        }
        for (int i = 0; FocusMarks != null && i < FocusMarks.Count; i++)
        {
            UIHelper.SetActive(FocusMarks[i], i == inSlot);
        }
    }

    /// <summary>
    /// A character picked in the list goes into the focused slot (leaving the slot it was in);
    /// picking the focused slot's own member takes it out.
    /// </summary>
    public void OnCharacterIconClicked(CharacterIcon inIcon)
    {
        if (Team == null || inIcon == null || inIcon.Character == null)
        {
            return;
        }
        BattleTeamData team = Team.CurrentTeam;
        int id = inIcon.Character.DataID;
        if (team.members[FocusSlot] == id)
        {
            team.Remove(id);
        }
        else
        {
            team.Add(FocusSlot, id);
        }
        RefreshTeam(false);
    }

    /// <summary>
    /// Takes the focused slot's member out of the team.
    /// </summary>
    public void OnButtonRemoveClicked()
    {
        if (Team == null || Team.CurrentTeam.members[FocusSlot] <= 0)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Select);
        Team.CurrentTeam.Remove(Team.CurrentTeam.members[FocusSlot]);
        RefreshTeam(false);
    }

    /// <summary>
    /// A slot's leader button: its member leads the team.
    /// </summary>
    public void OnButtonLeaderClicked(int inSlot)
    {
        if (Team == null || Team.CurrentTeam.members[inSlot] <= 0)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Select);
        Team.CurrentTeam.Leader = inSlot;
        RefreshTeam(false);
    }

    /// <summary>
    /// A slot's equipment: opens EquipmentPanel on its member; the slot shows the choice once
    /// that panel closes.
    /// </summary>
    public void OnButtonEquipClicked(int inSlot)
    {
        unitCharacter character = Team == null ? null : ManagerSave.Player.FindCharacter(Team.CurrentTeam.members[inSlot]);
        if (character == null)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Enter);
        EquipmentPanel panel = CanvasControl.Instance.ShowPanel<EquipmentPanel>(EquipmentPanel.Name);
        panel.OnCloseCallback = () => RefreshTeam(false);
        panel.Refresh(character);
    }

    /// <summary>
    /// inReset makes the team's present totals the ones later changes are coloured against.
    /// </summary>
    private void RefreshTeam(bool inReset)
    {
        if (Team == null)
        {
            return;
        }
        BattleTeamData team = Team.CurrentTeam;
        UIHelper.SetText(TextTeamIndex, (Team.team_index + 1).ToString());
        for (int i = 0; i < team.members.Count; i++)
        {
            unitCharacter character = team.members[i] > 0 ? ManagerSave.Player.FindCharacter(team.members[i]) : null;
            if (Slots != null && i < Slots.Count)
            {
                Slots[i].Index = i;
                Slots[i].Refresh(character, character != null && team.Leader == i);
            }
            if (TextMembers != null && i < TextMembers.Count)
            {
                UIHelper.SetText(TextMembers[i], character != null ? character.Name : string.Empty);
            }
        }
        if (TeamInfoUi != null)
        {
            TeamInfoUi.Refresh(team, inReset);
        }
        if (CharacterListUi != null)
        {
            CharacterListUi.Refresh(team.members);
        }
        SetFocusSlot(FocusSlot);
    }
}
