using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// The daily login reward of the current server day; shown once a day after the home screen
    /// loads, and from the dock and system menus.
    /// </summary>
    public class DailyLoginRewardPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/DailyLoginRewardPanel";

        public Text TextDate;

        /// <summary>
        /// Shows the server day of the reward.
        /// </summary>
        public void Refresh()
        {
            UIHelper.SetText(TextDate, ManagerSave.Player.DailyDate.ToString("yyyy/MM/dd"));
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
