using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Mission tracker and hints, in pages; opened from the dock's clue button and the event
    /// map's mission tracker button, each on its own page.
    /// </summary>
    public class GameQuestHintPanel : BaseUiPanel
    {
        /// <summary>
        /// Pages, by their index in Pages.
        /// </summary>
        public enum eGameQuestHintPage
        {
            GameQuestInfo = 0,
        }

        public GameObject[] Pages;

        public int CurrentPage { get; private set; }

        /// <summary>
        /// Shows page inPage and hides the others.
        /// </summary>
        public void SetDefaultPage(int inPage)
        {
            CurrentPage = inPage;
            if (Pages == null)
            {
                return;
            }
            for (int i = 0; i < Pages.Length; i++)
            {
                UIHelper.SetActive(Pages[i], i == inPage);
            }
        }

        public void SetDefaultPage(eGameQuestHintPage inPage)
        {
            SetDefaultPage((int)inPage);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
