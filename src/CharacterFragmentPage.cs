/*
 * Connects the fragment list to the info panel and sends the training, summon and reset requests.
 * Awake subscribes the info panel to list focus, so each focus change in the list redraws the info
 * panel. Button handlers check the focused character against saved player data, ask for
 * confirmation, disable the buttons involved and call the server. On success the saved data is
 * updated, and the result panel, the upgrade effect and the final save update run as a chain of
 * callbacks.
 */
using ZalviMex.NetworkData;
using UGui;
using System;
using UnityEngine;
using Util;

public class CharacterFragmentPage : MonoBehaviour
{
    public CharacterFragmentInfoUI InfoUi;
    public CharacterFragmentListUI ListUi;

    private void Awake()
    {
        ListUi.OnFocusNotify = OnFocusNotify;
    }

    public void Refresh()
    {
        ListUi.Refresh();
        FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.Fragment);
    }

    public void OnFocusNotify(CharacterFragmentIcon inIcon)
    {
        InfoUi.Refresh(inIcon == null ? null : inIcon.FragmentData);
    }

    public void OnRenewFragment()
    {
        // Ignored until the list has been refreshed once, so fragment updates that arrive before
        // the page opens do nothing here.
        if(ListUi.Initialized)
            ListUi.Refresh();
    }

    public void OnButtonTrainingClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        int targetId = ListUi.FocusCharacterId;
        // Training needs an owned character whose fragment entry is Trainingable; otherwise the
        // click only plays the sound.
        if (targetId <= 0 || ManagerSave.Player.FindCharacter(targetId) == null)
            return;

        CharacterFragmentData data = ManagerSave.Player.CharacterFragments.Find(x => { return x.character_id == targetId; });
        if (data == null || !data.Trainingable)
            return;

        TutorialManager tm = FrameworkManager.GetFramework<TutorialManager>();
        // During the fragment tutorial the confirmation dialog is skipped.
        if (!tm.IsTutorialFinished(E_TutorialFlag.Fragment))
        {
            RequestTraining(targetId, InfoUi.FocusUi.Action);
            return;
        }

        string tips = string.Format(LocalizeManager.Instance.GetMessage("Question_Training"), data.Info.TrainingCount);
        // FocusUi.Action is read when the player confirms, not when the button is clicked.
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, tips, inResult =>
        {
            if (!inResult)
                return;
            RequestTraining(targetId, InfoUi.FocusUi.Action);
        }, new PlayerHaveUI.OwnerKindParam{Kind = E_OwnerKind.CharacterFragment, Id = targetId});
        
    }

    public void RequestTraining(int inTargetId, eCharacterTrainingAction inAction)
    {
        // Both buttons are disabled before the request goes out.
        UIHelper.SetInteractable(InfoUi.ButtonReset, false);
        UIHelper.SetInteractable(InfoUi.ButtonTraining, false);
        ManagerConnect.Character.RequestTrainingCharacter(inTargetId, inAction, (bool inSuccess, ResponseTrainingCharacter inResponse) =>
        {
            if (!inSuccess)
                return;

            // The character is looked up before UpdateCharacter stores the server's copy, and this
            // earlier lookup is what the show panel receives along with the action.
            unitCharacter origin = ManagerSave.Player.FindCharacter(inTargetId);
            ManagerSave.Player.UpdateCharacter(inResponse.character);

            TrainingShowPanel panel = CanvasControl.Instance.ShowPanel<TrainingShowPanel>("UGuiPrefabs/TrainingShowPanel");
            if (panel != null)
                panel.Refresh(origin, inResponse.Action, () =>
                {
                    LogParam log = new LogParam{Event = string.Empty, Action = "Fragment LevelParam Character", Label = string.Empty, Value = 0};
                    // The items listed in inResponse.destroy are applied only after the upgrade
                    // effect's callback runs.
                    InfoUi.OnTrainingResponse(inResponse.Action, () =>
                    {
                        ManagerSave.Player.UpdateDestroys(inResponse.destroy, log);
                    });
                });
        });
    }

    public void OnButtonSummonClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        int targetId = ListUi.FocusCharacterId;
        // Summoning is only for characters not yet owned, the reverse of the training check.
        if (targetId <= 0 || ManagerSave.Player.FindCharacter(targetId) != null)
            return;

        CharacterFragmentData data = ManagerSave.Player.CharacterFragments.Find(x => { return x.character_id == targetId; });
        if (data == null || !data.Summonable)
            return;

        string tips = string.Format(LocalizeManager.Instance.GetMessage("Question_Summon"), data.Info.SummonCount);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, tips, inResult =>
        {
            if (!inResult)
                return;
            UIHelper.SetInteractable(InfoUi.ButtonSummon, false);
            ManagerSave.DoSummon(targetId, null);
        }, new PlayerHaveUI.OwnerKindParam{Kind = E_OwnerKind.CharacterFragment, Id = targetId});
        
    }

    public void OnButtonResetClicked()
    {
        if (InfoUi.FocusUi == null || InfoUi.Character == null || InfoUi.FocusUi.Action == eCharacterTrainingAction.TRAINING_MAXLEVEL)
            return;
        // The crystal balance is checked against ResetCost before any dialog opens; too few
        // crystals shows the not-enough notice instead.
        if (ManagerSave.Player.PlayerCrystal < InfoUi.ResetCost)
        {
            SystemSwitchHelper.ShowNotEnough(E_OwnerKind.Crystal);
            return;
        }

        string tips = string.Format(LocalizeManager.Instance.GetMessage("SkillTrainingResetQuestion"), InfoUi.ResetCost);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, tips, inYes =>
        {
            if (!inYes)
                return;
            UIHelper.SetInteractable(InfoUi.ButtonReset, false);
            UIHelper.SetInteractable(InfoUi.ButtonTraining, false);
            // The reset targets the focused skill action of the info panel's character, since
            // TRAINING_MAXLEVEL was excluded above.
            ManagerConnect.Character.RequestTrainingReset(InfoUi.Character.DataID, InfoUi.FocusUi.Action, (bool inSuccess, ResponseTrainingReset inResponse) =>
            {
                if (!inSuccess)
                    return;

                ManagerSave.Player.UpdateCharacter(inResponse.character);
                RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                panel.Refresh(inResponse.reward, () => {
                    InfoUi.OnTrainingResponse(inResponse.Action, () =>
                    {
                        LogParam log = new LogParam
                        {
                            Event = string.Empty,
                            Action = "Reset Skill",
                            Label = string.Empty,
                            Value = 0
                        };
                        // The reward is written to the save only after the reward panel's callback
                        // and then the upgrade effect's callback have both run.
                        ManagerSave.Player.UpdateReward(inResponse.reward, log);
                    });
                });
            });
        }, new PlayerHaveUI.OwnerKindParam{Kind = E_OwnerKind.Crystal});
    }
}
