using System.Collections.Generic;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// The announcements in their time window (AnnounceTableData), one shown at a time with its
    /// title and text. Shown
    /// once per session after the home screen loads, and from the dock and system menus.
    /// </summary>
    public class AnnouncePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/AnnouncePanel";

        /// <summary>
        /// Set once the panel has been shown this session, so the automatic check shows it once.
        /// </summary>
        public static bool IsShowAnnouncePanel;

        public Text TextPage;
        public Text TextTitle;
        public Text TextContent;

        /// <summary>
        /// The announcement shown, which counts it as read (GeneralAnnounceInfo).
        /// </summary>
        public GeneralAnnounceInfo Info;

        public List<AnnounceTableData> Announces { get; private set; }

        /// <summary>
        /// The announcement shown.
        /// </summary>
        public AnnounceTableData Current { get; private set; }

        /// <summary>
        /// Reloads the announcements in their time window and shows inFocus, or the first.
        /// </summary>
        public void Refresh(AnnounceTableData inFocus = null)
        {
            Announces = new List<AnnounceTableData>(AnnounceTableData.GetAnnounceDataInTime());
            Show(inFocus != null && Announces.Contains(inFocus) ? Announces.IndexOf(inFocus) : 0);
        }

        /// <summary>
        /// Page buttons: the previous or next announcement, wrapping around.
        /// </summary>
        public void OnButtonPrevClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            Show(Announces.IndexOf(Current) - 1);
        }

        public void OnButtonNextClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            Show(Announces.IndexOf(Current) + 1);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        private void Show(int inIndex)
        {
            int count = Announces.Count;
            if (count == 0)
            {
                Current = null;
                UIHelper.SetText(TextPage, string.Empty);
                UIHelper.SetText(TextTitle, string.Empty);
                UIHelper.SetText(TextContent, string.Empty);
                return;
            }
            int index = ((inIndex % count) + count) % count;
            Current = Announces[index];
            UIHelper.SetText(TextPage, string.Format("{0}/{1}", index + 1, count));
            UIHelper.SetText(TextTitle, Current.Title);
            UIHelper.SetText(TextContent, Current.Content);
            if (Info != null)
            {
                Info.SetData(Current);
            }
        }
    }
}
