using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Team page of the team editor: the members of the team being edited (a copy held by
/// CharacterInfoPanel, saved when the panel closes), one of the battle teams at a time, with a
/// focused slot.
/// </summary>
public class BattleTeamPage : MonoBehaviour
{
    /// <summary>
    /// The member slots' names, BattleTeamData.MemberCount of them.
    /// </summary>
    public List<Text> TextMembers;
    public List<GameObject> FocusMarks;
    public Text TextTeamIndex;

    public TeamsData Team { get; protected set; }
    public ZalviMex.eEditorTeamMode Mode { get; protected set; }
    public Canvas PanelCanvas { get; protected set; }
    public int FocusSlot { get; protected set; }

    public void Refresh(TeamsData inTeam, ZalviMex.eEditorTeamMode inMode, Canvas inPanelCanvas)
    {
        Team = inTeam;
        Mode = inMode;
        PanelCanvas = inPanelCanvas;
        RefreshTeam();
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
        RefreshTeam();
    }

    public void SetFocusSlot(int inSlot)
    {
        FocusSlot = inSlot;
        if (FocusMarks == null)
        {
            return;
        }
        for (int i = 0; i < FocusMarks.Count; i++)
        {
            UIHelper.SetActive(FocusMarks[i], i == inSlot);
        }
    }

    private void RefreshTeam()
    {
        if (Team == null)
        {
            return;
        }
        UIHelper.SetText(TextTeamIndex, (Team.team_index + 1).ToString());
        List<int> members = Team.CurrentTeam.members;
        if (TextMembers != null)
        {
            for (int i = 0; i < TextMembers.Count; i++)
            {
                unitCharacter character = i < members.Count && members[i] > 0 ? ManagerSave.Player.FindCharacter(members[i]) : null;
                UIHelper.SetText(TextMembers[i], character != null ? character.Name : string.Empty);
            }
        }
        SetFocusSlot(FocusSlot);
    }
}
