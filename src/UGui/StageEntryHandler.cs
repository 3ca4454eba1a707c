/*
 * Holds a normal and a boss StageEntry for one map slot and shows only one of them. Refresh marks
 * the slot as boss when any wave of its battle on the chosen difficulty has a boss index other
 * than -1. It marks the slot as locked when the event has no battle. Boss and locked slots both
 * use the boss entry, with ImageType 0 for boss, 2 for a locked slot whose marking mission is at
 * step 1, and 1 otherwise. Launching configures the shared EventObj found in Awake and starts the
 * event, and locked slots pass a callback that offers a move to the mission's scene.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;


namespace UGui
{
    /// <summary>
    /// Class <c>StageEntryHandler</c> handle the space in stage contain.
    /// </summary>
    public class StageEntryHandler : MonoBehaviour
    {
        public StageEntry NormalStageEntry;
        public StageEntry BossStageEntry;
        public bool IsBoss = false;
        /// <summary>
        /// Looked up by the GameObject name EventManager in Awake, and LaunchMainBattleEvent relies
        /// on it.
        /// </summary>
        private EventObj ShareEventObj;
        public BattleMenuNewPanel BMP;
        public bool IsLock;
        public EnumIcon ImageType;
        public baseEvent EventData;
        public int EventID;

        public int StageIndex { get; set; }

        private void Awake()
        {
            ShareEventObj = GameObject.Find("EventManager").GetComponent<EventObj>();
        }
        public void Refresh(baseEvent inEvent, eBattleDifficulty inType)
        {
            EventData = inEvent;
            EventID = EventData.ID;
            IsLock = false;
            IsBoss = false;
            if (EventData.BattleID != 0)
            {
                unitBattleInfo tData = ManagerData.GameData.GetNewBattleInfo(EventData.BattleID, inType);
                // Scans every wave, and any single wave with a boss index makes the slot a boss
                // slot.
                for (int i = 0; i < tData.Waves.Count; ++i)
                {
                    if (tData.Waves[i].BossIdx != -1)
                    {
                        IsBoss = true;
                    }
                }
            }
            else
            {
                IsLock = true;
            }

            // A slot cannot be both boss and locked, since locked requires BattleID 0 and the boss
            // check only runs for a non-zero BattleID.
            if (IsBoss)
            {
                UIHelper.SetActive(NormalStageEntry, false);
                UIHelper.SetActive(BossStageEntry, true);
                UIHelper.SetEnum(ImageType, 0);
                // SetBossStage must run before Refresh so the entry's reset keeps the finished
                // mark.
                BossStageEntry.SetBossStage();
                BossStageEntry.Refresh(EventData, inType);
            }
            else if (IsLock)
            {
                UIHelper.SetActive(NormalStageEntry, false);
                UIHelper.SetActive(BossStageEntry, true);
                var tList = ManagerSave.Flags.MissionFlags;
                bool Finished = false;
                // Every mission flag is scanned, and any matching flag at step 1 selects variant
                // 2.
                foreach (var item in tList)
                {
                    if (item.ID == EventData.MarkFinishedMissionID && item.Step == 1) 
                    {
                        UIHelper.SetEnum(ImageType, 2);
                        Finished = true;
                    }
                }
                if (!Finished)
                    UIHelper.SetEnum(ImageType, 1);

                BossStageEntry.SetBossStage();
                BossStageEntry.Refresh(EventData, inType);
            }
            else
            {
                UIHelper.SetActive(NormalStageEntry, true);
                UIHelper.SetActive(BossStageEntry, false);
                NormalStageEntry.Refresh(EventData, inType);
            }
        }


        /// <summary>
        /// Takes the event from whichever entry Refresh showed, and returns without doing anything
        /// when the readiness check fails.
        /// </summary>
        public void LaunchMainBattleEvent(eBattleDifficulty inType)
        {
            baseEvent tEvent;
            if (IsBoss || IsLock)
            {
                tEvent = BossStageEntry.StageEvent;
            }
            else
            {
                tEvent = NormalStageEntry.StageEvent;
            }

            if (!ZalviMex.BattlePrepareHelper.IsReadyForBattle(tEvent.BattleID, eBattleDifficulty.Easy))
                return;
            
            // The shared event object gets these flags and the event id before DynamicAction
            // starts it.
            ShareEventObj.DynamicEvent = true;
            ShareEventObj.EventSceneSystem = false;
            ShareEventObj.SetEventID(tEvent.ID, inType);
            if (IsLock)
            {
                ShareEventObj.DynamicAction(LockMainBattleCallBack);
            }
            else
            {
                ShareEventObj.DynamicAction(null);
            }
            
            // Only launches of slots that are not locked mark the battle menu as running an event.
            if(!IsLock)
            {
                BMP.IsExecEvent = true;
            }
        }

        /// <summary>
        /// Reopens the battle menu and picks the target scene from the marking mission. A flag with
        /// a non-zero ID and a step other than 1 goes to ProcessingSceneryID while its count is
        /// below the required count, for example 2 of 5, and to SceneryID otherwise. With no flag
        /// or an ID of 0 it goes to SceneryID. A flag at step 1 returns without a prompt.
        /// </summary>
        private void LockMainBattleCallBack()
        {
            string tGoToTaggerMapID;
            BattleMenuNewPanel npanel = CanvasControl.Instance.ShowPanel<BattleMenuNewPanel>("UGuiPrefabs/BattleMenuNewPanel");
            npanel.Refresh();
            baseMission tBaseMission = ManagerData.GameData.GetMission(BossStageEntry.StageEvent.MarkFinishedMissionID);
            unitMission tUnitMission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == BossStageEntry.StageEvent.MarkFinishedMissionID);

            if (tUnitMission != null && tUnitMission.ID != 0 && tUnitMission.Step != 1)
            {
                if (tUnitMission.MissionCount < tBaseMission.MissionRequestCount)
                {
                    tGoToTaggerMapID = tBaseMission.ProcessingSceneryID;
                }
                else
                {
                    tGoToTaggerMapID = tBaseMission.SceneryID;
                }
            }
            else if (tUnitMission == null || tUnitMission.ID == 0)
            {
                tGoToTaggerMapID = tBaseMission.SceneryID;
            }
            else
                return;

            // The scene changes only on confirmation, and declining leaves the battle menu that
            // was just shown.
            MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("BattleMenuPanel_MainBattle"),
            LocalizeManager.Instance.GetMessage("BattleMenuPanel_RequestDoQuest"),
            delegate(bool result)
             {
                 if (result)
                 {
                     ManagerMain.GameMain.ChangeEventScene(tGoToTaggerMapID);
                 }
             }, null);
        }
    }
}
