/*
 * Fills one quest tracker row for a mission ID. Static mission data from the game tables supplies
 * the name, description, required count and icon. The saved mission flag supplies progress and
 * step. The button's enum state starts from the saved step and may be replaced after checking
 * scenery IDs and the prerequisites of the event tied to this mission. Step 1 switches the row to
 * its finished look, hiding the progress and the button.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using UGui;
namespace UGui
{
	public class GeneralQuestTackerInfo : BaseChildComponent
	{

		[SerializeField]
		public Text QuestDesc;

		[SerializeField]
		public Text QuestTitle;

		[SerializeField]
		public Text ProcessStepText;

		[SerializeField]
		public Text ProcessStepTitle;

		[SerializeField]
		public Button QuestStatusButton;

        [SerializeField]
        public int MissionID;

        [SerializeField]
        public Image CharacterIcon;


		[SerializeField]
		public Image FinishedImage;

        [SerializeField]
        public EnumText TrackerButtonEnumText;

        [SerializeField]
        public Text TrackerButtonText;

        [SerializeField]
        public EnumColor ButtonEnumColor;

		[SerializeField]
		public Slider SliderStep;

		/// <summary>
		/// 刷新任務資訊
		/// 
		/// </summary>
		/// <param name="tmpMissionID"></param>
		public void RefreshGeneralQuestTackerInfo(
			int tmpMissionID)
		{
            this.MissionID = tmpMissionID;
			var missionTable = ManagerData.GameData.GetMission(this.MissionID);


			var missionData = ManagerSave.Flags.MissionFlags.Find(x => x.ID == this.MissionID);

			QuestDesc.text = missionTable.Description;
			QuestTitle.text = missionTable.Name;
			ProcessStepText.text = missionData.MissionCount.ToString() + " / " + missionTable.MissionRequestCount;
			// The slider is progress over the requirement, for example 3 of 5 gives 0.6. A zero
			// count is shown as 0 directly.
			SliderStep.value = (missionData.MissionCount == 0) ? 0 : (float)missionData.MissionCount * 1 / (missionTable.MissionRequestCount);
			Data = missionData;
            // 依據 任務資料 決定 任務按鈕開啟
            // 2018/07/02 依其策劃說明，若任務狀態為尚未接取的同時，檢查前置任務。
            // 若是 前置任務中的事件尚未就緒。則仍未走到未接取的情況
            // 判斷順序 當 任務狀態為 未完成 時，檢查同時檢查其前置任務事件
            // 若 任務狀態為 已完成時 不用或之後 確認前置任務
            int questButtonStatus = missionData.Step;
            // The prerequisite check in the else branch also runs when Step is not 0. There, the
            // first unmet prerequisite overrides the saved step: 3 when the two scenery IDs are
            // equal, 0 otherwise.
            if (missionData.Step == 0 &&
                missionTable.SceneryID.Equals(missionTable.ProcessingSceneryID))
            {
                questButtonStatus = 3;
            }
            else
            { // 判斷前置事件是否完成
                var eventData = ManagerData.GameData
                                    .GetEventByFinishedMissionID(tmpMissionID);
                // Only an existing event (ID not 0) of the Reciprocation kind has its
                // prerequisites checked; any other event leaves the saved step.
                if (eventData.ID != 0 &&
                    eventData.Kind == E_EventKind.Reciprocation)
                {
                    for (int i = 0; i < eventData.Prerequisites.Length; ++i)
                    {
                        // A negative result marks a prerequisite as unmet, and the loop stops at
                        // the first one.
                        if (Util.EventHelper.CheckPrerequisitesCondition(eventData, i) < 0)
                        {
                            if (missionTable.SceneryID.Equals(missionTable.ProcessingSceneryID))
                            {
                                questButtonStatus = 3;
                            }
                            else
                            {
                                questButtonStatus = 0;
                            }
                            break;
                        }
                    }
                }
            }



            // The final status value selects which enum text the tracker button shows.
            UIHelper.SetEnum(this.TrackerButtonEnumText, questButtonStatus);

            ManagerBundle.GameBundle.GetSpriteAsync(
                missionTable.IconID, E_BundleKind.Icon_Characters,
                this.CharacterIcon, true);
			// Step 1 is the finished state: the slider, count text and button are hidden and the
			// finished image is shown.
			if (missionData.Step == 1)
            {
				this.QuestStatusButton.interactable = false;
				UIHelper.SetActive(this.SliderStep, false);
				UIHelper.SetActive(this.ProcessStepText, false);
				UIHelper.SetActive(this.SliderStep, false);
				UIHelper.SetActive(this.FinishedImage, true);
                UIHelper.SetActive(this.QuestStatusButton, false);
            }
            else
            {
				UIHelper.SetActive(this.SliderStep, true);
				UIHelper.SetActive(this.ProcessStepText, true);
				UIHelper.SetActive(this.SliderStep, true);
				this.QuestStatusButton.interactable = true;
				UIHelper.SetActive(this.FinishedImage, false);
                UIHelper.SetActive(this.QuestStatusButton, true);
            }
		}

	}

}
