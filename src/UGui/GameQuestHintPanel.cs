using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Mission tracker and hints, in pages; opened from the dock's clue button and the event
    /// map's mission tracker button, each on its own page. The tracker page lists the missions the
    /// player has taken (one GeneralQuestTackerInfo row each, with its progress); a row's button
    /// takes the player to the map where the mission goes on.
    /// </summary>
    public class GameQuestHintPanel : BaseUiPanel
    {
        /// <summary>
        /// Pages, by their index in Pages.
        /// </summary>
        public enum eGameQuestHintPage
        {
            GameQuestInfo = 0,
            MissionTracker = 3,
        }

        public GameObject[] Pages;

        /// <summary>
        /// The tracker page's list: the rows are copies of TrackerInfoPrefab.
        /// </summary>
        public GameObject TrackerContainer;
        public GeneralQuestTackerInfo TrackerInfoPrefab;

        public int CurrentPage { get; private set; }

        /// <summary>
        /// Shows page inPage and hides the others; the tracker page lists the missions again.
        /// </summary>
        public void SetDefaultPage(int inPage)
        {
            CurrentPage = inPage;
            if (Pages != null)
            {
                for (int i = 0; i < Pages.Length; i++)
                {
                    UIHelper.SetActive(Pages[i], i == inPage);
                }
            }
            if (inPage == (int)eGameQuestHintPage.MissionTracker)
            {
                RefreshTracker();
            }
        }

        public void SetDefaultPage(eGameQuestHintPage inPage)
        {
            SetDefaultPage((int)inPage);
        }

        /// <summary>
        /// One row per mission taken, in the order of the mission flags.
        /// </summary>
        public void RefreshTracker()
        {
            if (TrackerContainer == null || TrackerInfoPrefab == null)
            {
                return;
            }
            List<unitMission> missions = ManagerSave.Flags.MissionFlags;
            List<GeneralQuestTackerInfo> rows = TrackerContainer.GetComponentsInChildren(TrackerInfoPrefab, missions.Count);
            for (int i = 0; i < missions.Count; i++)
            {
                rows[i].IconIndex = i;
                rows[i].RefreshGeneralQuestTackerInfo(missions[i].ID);
            }
        }

        /// <summary>
        /// A tracker row's button: to the map where the mission goes on (its scenery), unless the
        /// player is there already, where the panel only closes.
        /// </summary>
        public void OnTrackerClicked(GeneralQuestTackerInfo inInfo)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            string map = ManagerData.GameData.GetMission(inInfo.MissionID).SceneryID;
            EventManager manager = EventManager.Manager;
            ClosePanel();
            if (string.IsNullOrEmpty(map) || (manager != null && Util.SceneHelper.CheckScene(E_Scene.MainEvent) && manager._SceneryName == map))
            {
                return;
            }
            ManagerMain.GameMain.ChangeEventScene(map);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
