/*
 * Displays one achievement row and claims its reward from the server. RefreshInfo draws progress,
 * gift and buttons from the achievement's Status, which the code treats as 0 in progress, 1
 * claimable and 2 claimed. GetAchiGift sends the claim, applies the reward, marks Status 2 and
 * then calls the optional finish callback. That callback is also called after a failed claim, once
 * the achievement flags are refreshed. GetAchiGift reads Achievement, so RefreshInfo must run
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class DailyInfo : BaseChildComponent
    {
        public Text AchievementDesc;
        public Text AchievementTitle;
        public Text ProcessStepText;
        public Text ProcessStepTitle;
        public Text GetText;
        public Button GotAchievementButton;
        public Button GotoAchievementButton;
        public int CurrentValue;
        public int Status;

        public Text GiftCount;
        public Slider SliderStep;
        public Image CompleteImage;
        public GeneralIcon Icon;

        public unitAchievement Achievement { get; private set; }
        public virtual void RefreshInfo(unitAchievement inAchievement)
        {
            Data = Achievement = inAchievement;
            // Guards against a zero maximum. E.g. 3 of 4 gives 0.75 on the slider and the text "3
            // / 4".
            SliderStep.value = inAchievement.MaxValue > 0 ? (float)inAchievement.CurrentValue / (float)inAchievement.MaxValue : 0f;
            ProcessStepText.text = inAchievement.CurrentValue.ToString() + " / " + inAchievement.MaxValue.ToString();
            Icon.Refresh(new OwnerKindData(inAchievement.Info.Gift));
            UIHelper.SetText(AchievementDesc, inAchievement.Description);
            UIHelper.SetText(AchievementTitle, inAchievement.Name);
            UIHelper.SetText(GiftCount, "x" + inAchievement.GiftValue.ToString());
            UIHelper.SetActive(CompleteImage, inAchievement.Status == 2);

            var canGetGift = inAchievement.Status == 1;
            // Rows of the finished-count kind keep the claim button visible but disabled until it
            // is claimable, and hide it once claimed. They never show the goto button.
            if (Achievement.AchievementKind == E_AchievementKind.DailyAchimentFinishedCount)
            {
                UIHelper.SetActive(GotAchievementButton, inAchievement.Status != 2);
                UIHelper.SetInteractable(GotAchievementButton, canGetGift);
                UIHelper.SetActive(GotoAchievementButton, false);
            }
            else
            {
                // Other kinds show the claim button only while claimable, and the goto button only
                // while in progress.
                UIHelper.SetActive(GotAchievementButton, canGetGift);
                UIHelper.SetInteractable(GotAchievementButton, canGetGift);
                UIHelper.SetActive(GotoAchievementButton, inAchievement.Status == 0);
            }
        }

        public void GetAchiGift(Action _onFinished = null)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            var sendData = new JSONObject();
            // The server identifies the claim by achievement id and kind.
            sendData.AddField("achiid", Achievement.DataID);
            sendData.AddField("kind", (int)Achievement.AchievementKind);

            ManagerConnect.Revision.DoGetAchiGift(sendData, (JSONObject _callback) =>
            {
                var funcName = LocalizeManager.Instance.GetMessage("Button_Achievement");
                // On a failed check, the flags are reloaded before finishing, so the caller still
                // gets its callback.
                if (false == ManagerInfo.ServerCallbackCheck(funcName, _callback))
                {
                    ManagerSave.Flags.RefreshAchiFlags(() =>
                    {
                        if (null != _onFinished)
                        {
                            _onFinished();
                        }
                    });
                    return;
                }
                var player = ManagerSave.Player;
                // Applies the reward from the response to the player save, logged as an
                // Achievement action; a null result skips the reward panel.
                var reward = player.UpdateReward(_callback["reward"], new LogParam
                {
                    Event = string.Empty,
                    Action = "Achievement",
                    Label = string.Empty,
                    Value = 0
                });
                if (null != reward)
                {
                    var rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                    if (null != rewardPanel)
                    {
                        rewardPanel.Refresh(reward);
                    }
                }

                if (null != Achievement)
                {
                    // Marks the row as claimed locally. The widgets are not redrawn here, so the
                    // change shows on a later RefreshInfo.
                    Achievement.Status = 2;
                }

                var dock = CanvasControl.Instance.FindPanel<DockPanel>();
                if (null != dock)
                {
                    // Updates the dock's achievement tips so the dock reflects the claim.
                    dock.RefreshAchievementTips();
                }

                if (null != _onFinished)
                {
                    _onFinished();
                }
            });
        }
    }
}
