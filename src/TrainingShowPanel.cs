using System;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// Shows what a training (character/teaching) changed: the character's maximum level, or for a
/// skill's training the skill's level, before and after. Closing runs the callback.
/// </summary>
public class TrainingShowPanel : BaseUiPanel
{
    public Text TextName;
    public Text TextBefore;
    public Text TextAfter;

    public eCharacterTrainingAction Action { get; protected set; }

    private System.Action _callback;

    /// <summary>
    /// inOrigin is the character as it was before the training; the saved character is the
    /// trained one.
    /// </summary>
    public void Refresh(unitCharacter inOrigin, eCharacterTrainingAction inAction, System.Action inCallback)
    {
        Action = inAction;
        _callback = inCallback;
        if (inOrigin == null)
        {
            return;
        }

        unitCharacter trained = ManagerSave.Player.FindCharacter(inOrigin.DataID) ?? inOrigin;
        UIHelper.SetText(TextName, inOrigin.Name);
        // Action n above the level cap trains skill n - 1.
        int skillIndex = (int)inAction - 1;
        UIHelper.SetText(TextBefore, (skillIndex < 0 ? inOrigin.MaxLevel : inOrigin.GetSkill(skillIndex).LevelParam.Level).ToString());
        UIHelper.SetText(TextAfter, (skillIndex < 0 ? trained.MaxLevel : trained.GetSkill(skillIndex).LevelParam.Level).ToString());
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        System.Action callback = _callback;
        _callback = null;
        ClosePanel(callback);
    }
}
