/*
 * Lists the current exchange activities as icons and shows a detail view for the selected one.
 * BeforeOpen builds one icon per activity, closes the panel when there are none, keeps the
 * previous selection if one exists, and then asks the server for fresh exchange info. When the
 * reply arrives, the shown detail refreshes its counts, while a failed reply closes the panel.
 * Only the ExchangeOne type has a detail view.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using ZalviMex;
    using ZalviMex.NetworkData;

    public class SpecialExchangePanel : BaseUiPanel
    {
        #region Constants

        public const string Name = "UGuiPrefabs/SpecialExchangePanel";

        #endregion

        #region Local Variables

        public GameObject Container;
        public ActivityIcon SmallIcon;

        protected List<ActivityIcon> Icons;
        private ActivityIcon NowIcon;

        // detail
        public ActivityDetailExangeOne DetailOne;

        private ActivityDetailBase NowDetail;

        #endregion

        #region Interface

		public override void BeforeOpen()
		{
            List<unitActivity> exchangeActivity = ActivityHelper.GetExchangeActivity();
            // Each icon is filled from the activity at the same position in the list.
            Icons = Container.GetComponentsInChildren<ActivityIcon>(SmallIcon, exchangeActivity.Count);

            if (exchangeActivity.Count == 0)
            {
                ClosePanel(null);
                return;
            }

            for (int index = 0; index < Icons.Count; ++ index)
			{
                Icons[index].SetData(exchangeActivity[index]);
			}

            // NowIcon survives between openings, so reopening keeps the earlier selection, and
            // Icons[0] is used only when nothing was selected yet.
            if(NowIcon == null)
                NowIcon = Icons[0];

            SelectIcon(NowIcon);

            SendRefreshActivityCountToServer();
		}

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel(null);
        }

        public void OnButtonSelectIcon(ActivityIcon inIcon)
        {
            if (inIcon == NowIcon) return;

            UIAudioHelper.Play(eAudioType.Select);
            SelectIcon(inIcon);
        }

        #endregion

        protected void SelectIcon(ActivityIcon inIcon)
        {
            if (inIcon == null) return;
            if (Icons == null) return;

            NowIcon = inIcon;

            for (int index = 0; index < Icons.Count; ++ index)
            {
                Icons[index].Focus = Icons[index] == NowIcon;
			}

            RefreshDetail(NowIcon);
        }

        protected void RefreshDetail(ActivityIcon inIcon)
        {
            if (inIcon == null) return;

            // The previous detail is hidden first. For an activity type with no case below,
            // NowDetail still refers to the old view, which is then shown again.
            UIHelper.SetActive(NowDetail, false);

            ActivityType type = inIcon.IconData.ActivityType;

            switch (type)
            {
                case ActivityType.ExchangeOne:
                    DetailOne.Refresh(inIcon.IconData);
                    NowDetail = DetailOne;
                    break;
                default:
                    break;
            }

            UIHelper.SetActive(NowDetail, true);
        }

        private void SendRefreshActivityCountToServer()
        {
            // The callback only refreshes counts, so it relies on SelectIcon having already chosen
            // NowDetail.
            ManagerConnect.ActivityRankingInfo.RequestExangeInfo(delegate(bool ret, ResponseActivityInfo response)
			{
				if (!ret)
				{
					ClosePanel(null);
					return;
				}

                if(NowDetail != null)
                {
                    NowDetail.RefreshCount();
                }
			});
        }
    }
}
