/*
 * Shows one stage button on the main battle map. Refresh records the event and resets the stars,
 * finished mark and button. It then shows the finished mark and earned stars when a battle flag
 * exists for the difficulty, fills in the battle name, picks the reward badge and sets the star
 * icons' look for the difficulty. Last, it decides whether the stage is open. An open stage shows
 * its button at full opacity and may take the map focus marker, while a closed one dims its
 * circle, name and finished mark to 0.3 alpha.
 */
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class StageEntry : MonoBehaviour
    {
        #region Value
        public Image CircleImage;
        public Image FinishedImage;
        public EnumIcon FinishedStar1;
        public EnumIcon FinishedStar2;
        public EnumIcon FinishedStar3;
        public Text StageBattleName;
        public Button StageButton;
        public baseEvent StageEvent;
        public MainBattlePage MBP;
        /// <summary>
        /// Set by SetBossStage and never cleared here. While true, ResetStageEntryStatus leaves the
        /// finished mark as it was.
        /// </summary>
        bool bBoss = false;
        public BattleMenuNewPanel Panel;
        public MainBattleStageUI MainBattleStage;
        public StageEntryHandler ParentsHandlder;
        public Image StageLine;
        public GeneralIcon RewardGeneralIcon;
        public Image ImageChest;
        #endregion

        #region Method
        public void Refresh(baseEvent inEvent, eBattleDifficulty inType)
        {
            StageEvent = inEvent;

            // The reset must come first because later steps only switch things on: SetBattleStar
            // only activates stars, and SetButtonStatu(false) does not hide the button.
            ResetStageEntryStatus();

            unitBattle battle = ManagerData.GameData.GetNewBattleData(inEvent.BattleID);

            if (ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType))
            {
                BattleFlag flag = ManagerSave.Flags.GetBattleFlag(inEvent.BattleID, inType);

                FinishedImage.gameObject.SetActive(true);

                SetBattleStar(flag);
            }

            // A battle Id of 0 counts as no battle data and leaves the name blank.
            if (battle.Id != 0)
            {
                UIHelper.SetText(StageBattleName, battle.Name);
            }
            else
            {
                UIHelper.SetText(StageBattleName, string.Empty);
            }

            // The connecting line becomes fully opaque for any stage whose chapter index is not
            // the string "1". Nothing here lowers its alpha again.
            if (StageLine && !StageEvent.CharterIndex.Equals("1"))
            {
                StageLine.color = new Color(StageLine.color.r, StageLine.color.g, StageLine.color.b, 1f);
            }

            chickRewardImage(inEvent, inType);

            // All three star icons take the difficulty's integer value as their enum variant.
            UIHelper.SetEnum(FinishedStar1, (int)inType);
            UIHelper.SetEnum(FinishedStar2, (int)inType);
            UIHelper.SetEnum(FinishedStar3, (int)inType);

            IsBattleOpen(inEvent, inType);
        }

        /// <summary>
        /// Easy stages open when already cleared or when the event's preconditions hold. An Easy
        /// event without a battle opens when its marking mission has any saved flag. Other
        /// difficulties need enabled battle info: stage 1 always opens, and later stages open when
        /// the nearest earlier stage in the same chapter that has a battle was cleared on this
        /// difficulty.
        /// </summary>
        private void IsBattleOpen(baseEvent inEvent, eBattleDifficulty inType)
        {
            if (inType == eBattleDifficulty.Easy)
            {
                if (ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType) || Util.EventHelper.CheckEventPreCondition(inEvent))
                {
                    SetButtonStatu(true);
                }
                else if (inEvent.BattleID == 0)
                {  // No BattleID
                    // Any step counts here, whereas chickRewardImage treats step 1 separately.
                    unitMission mission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == inEvent.MarkFinishedMissionID);

                    if (mission != null)
                        SetButtonStatu(true);
                    else
                        SetButtonStatu(false);
                }
                else
                    SetButtonStatu(false);
            }
            else
            {
                unitBattleInfo tBattleInfo = ManagerData.GameData.GetNewBattleInfo(inEvent.BattleID, inType);
                if (tBattleInfo.Enable)
                {
                    if (inEvent.nStageIndex == 1)
                    {
                        SetButtonStatu(true);
                    }
                    else
                    {
                        int chapter;
                        // The chapter comes from the CharterIndex string, and a value that does
                        // not parse as an integer closes the stage.
                        bool isChapter = int.TryParse(inEvent.CharterIndex, out chapter);

                        if (isChapter && inEvent.nStageIndex > 1)
                        {
                            baseEvent t_baseEvent = new baseEvent();
                            // Walks backwards from the previous stage and skips stages with no
                            // battle. For example, for stage 4 where stage 3 has BattleID 0 and
                            // stage 2 was cleared, i=3 is skipped and i=2 opens it. If no earlier
                            // stage has a battle, the loop reaches i=0 and opens the stage.
                            for (int i = inEvent.nStageIndex - 1; i >= 0; --i)
                            {
                                if (i > 0)
                                {
                                    t_baseEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(chapter, i);

                                    if (t_baseEvent.BattleID == 0)
                                    {
                                        continue;
                                    }

                                    SetButtonStatu(ManagerSave.Flags.HasBattleFlag(t_baseEvent.BattleID, inType));
                                    break;
                                }
                                else
                                {
                                    SetButtonStatu(true);
                                }
                            }
                        }
                        else
                        {
                            SetButtonStatu(false);
                        }
                    }
                }
                else
                {
                    SetButtonStatu(false);
                }
            }
        }
        /// <summary>
        /// Opening restores full alpha on the circle, name and finished mark. Closing sets them to
        /// 0.3 and leaves the button hidden as the reset left it, without touching the focus
        /// marker.
        /// </summary>
        private void SetButtonStatu(bool inShow)
        {
            if (inShow)
            {
                StageButton.gameObject.SetActive(true);
                CircleImage.color = new Color(CircleImage.color.r, CircleImage.color.g, CircleImage.color.b, 1f);
                StageBattleName.color = new Color(StageBattleName.color.r, StageBattleName.color.g, StageBattleName.color.b, 1f);
                FinishedImage.color = new Color(FinishedImage.color.r, FinishedImage.color.g, FinishedImage.color.b, 1f);

                if (MainBattleStage != null)
                {
                    // The first opened entry in a refresh takes the map focus and gets the Velnefen
                    // marker. Later opened entries only move the marker when they belong to the
                    // focused handler.
                    if (MainBattleStage.FocusStage == null)
                    {
                        MainBattleStage.FocusStage = ParentsHandlder;
                        Panel.VelnefenRenderer.transform.gameObject.SetActive(true);
                        Panel.VelnefenRenderer.transform.SetParent(this.transform, false);
                    }
                    else if (MainBattleStage.FocusStage == ParentsHandlder)
                    {
                        Panel.VelnefenRenderer.transform.gameObject.SetActive(true);
                        Panel.VelnefenRenderer.transform.SetParent(this.transform, false);
                    }
                }
            }
            else
            {
                CircleImage.color = new Color(CircleImage.color.r, CircleImage.color.g, CircleImage.color.b, 0.3f);
                StageBattleName.color = new Color(StageBattleName.color.r, StageBattleName.color.g, StageBattleName.color.b, 0.3f);
                FinishedImage.color = new Color(FinishedImage.color.r, FinishedImage.color.g, FinishedImage.color.b, 0.3f);
            }
        }
        /// <summary>
        /// The badge is hidden for any difficulty other than Easy and for a stage already cleared.
        /// A character reward shows the chest art without the kind background unless its marking
        /// mission is at step 1. Any other reward shows the final event's gift with the kind
        /// background, but only when that event exists and is a gift.
        /// </summary>
        private void chickRewardImage(baseEvent inEvent, eBattleDifficulty inType)
        {
            if (inType != eBattleDifficulty.Easy || ManagerSave.Flags.HasBattleFlag(inEvent.BattleID, inType))
            {
                UIHelper.SetActive(RewardGeneralIcon, false);
            }
            else if (inEvent.ActivityReward == ActivityRewardImage.Character)
            {
                unitMission mission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == inEvent.MarkFinishedMissionID);

                // A mission ID of 0 is treated like having no flag.
                if (mission != null && mission.ID != 0 && mission.Step == 1)
                {
                    UIHelper.SetActive(RewardGeneralIcon, false);
                }
                else
                {
                    UIHelper.SetActive(RewardGeneralIcon, true);
                    UIHelper.SetActive(ImageChest, true);
                    UIHelper.SetActive(RewardGeneralIcon.EnumKindBg, false);
                }
            }
            else
            {
                // An event with ID 0 counts as no final event.
                baseEvent final = ManagerData.GameData.GetEvent(inEvent.FinalEvent);
                if (final.ID != 0 && final.Kind == E_EventKind.Gift)
                {
                    UIHelper.SetActive(RewardGeneralIcon, true);
                    UIHelper.SetActive(ImageChest, false);
                    UIHelper.SetActive(RewardGeneralIcon.EnumKindBg, true);

                    OwnerKindData ownerKind = new OwnerKindData(final.Gift);
                    RewardGeneralIcon.Refresh(ownerKind);
                }
                else
                {
                    UIHelper.SetActive(RewardGeneralIcon, false);
                }
            }
        }
        /// <summary>
        /// Always hides the three stars and the button, but hides the finished mark only for
        /// non-boss entries.
        /// </summary>
        private void ResetStageEntryStatus()
        {
            if (!bBoss)
            {
                FinishedImage.gameObject.SetActive(false);
            }
            FinishedStar1.gameObject.SetActive(false);
            FinishedStar2.gameObject.SetActive(false);
            FinishedStar3.gameObject.SetActive(false);
            StageButton.gameObject.SetActive(false);
        }

        private void SetBattleStar(BattleFlag flag)
        {
            // 確認Flag有沒有BattleStarArray
            if (flag.BattleStarArray == null)
            {
                // The loop below reads BattleStarArray.Length, so Init must leave a non-null
                // array.
                flag.Init();
            }

            bool[] BattleStarArray = flag.BattleStarArray;
            // Indexes 0, 1 and 2 map to the three stars, and later entries are ignored. For
            // example, [true, false, true] shows stars 1 and 3.
            for (int i = 0; i < BattleStarArray.Length; ++i)
            {
                if (BattleStarArray[i] == true)
                {
                    switch (i)
                    {
                        case 0:
                            FinishedStar1.gameObject.SetActive(true);
                            break;
                        case 1:
                            FinishedStar2.gameObject.SetActive(true);
                            break;
                        case 2:
                            FinishedStar3.gameObject.SetActive(true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The handler calls this before Refresh so that the reset keeps the finished mark.
        /// </summary>
        public void SetBossStage()
        {
            bBoss = true;
        }
        #endregion
    }
}
