/*
 * Shows one activity's exchange panel: banner, start and end dates, an optional ticket, and a row
 * of exchange icons. Refresh stores a clone of the activity, fills the widgets, sizes the icon
 * list to the activity's exchange entries, and then calls the OnRefresh hook for subclasses.
 * RefreshCount updates only the counts on visible icons, without rebuilding the panel.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using ZalviMex.NetworkData;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace UGui
{
    public class ActivityDetailBase : MonoBehaviour
    {
        #region <--Variables-->

        public GameObject Container;
        public ActivityExangeIcon ExchangeIcon;
        public Image ImageBanner;
        public Image ImagePattern;
        public Sprite EmptyPixel;
        public Text TextStartTime;
        public Text TextEndTime;
        public TicketUI MyTicket;

        /// <summary>
        /// Read-only access to the stored result of the last Refresh's Clone call.
        /// </summary>
        public unitActivity GetData{ get { return MyData; } }
        protected unitActivity MyData;
        protected List<ActivityExangeIcon> ExangeIcons;
        #endregion

        #region <--MonoBehaviour-->
        private void Awake()
        {
            // Collects icons already under this object so that RefreshCount works before the first
            // Refresh.
            ExangeIcons = GetComponentsInChildren<ActivityExangeIcon>().ToList();
        }

        #endregion

        #region <--Methods-->

        public void Refresh( unitActivity inData )
        {
            // Keeps the result of Clone as the panel's data. A null clone ends Refresh early and
            // leaves the widgets as they were.
            MyData = inData.Clone();
            if(MyData == null)
            {
                return;
            }

            // Only requests a sprite when a banner name exists; otherwise ImageBanner keeps its
            // current sprite.
            if (!string.IsNullOrEmpty(MyData.Banner))
            {
                ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(MyData.Banner, E_BundleKind.Gacha, ImageBanner);
            }
            UIHelper.SetText(this.TextStartTime, MyData.GetStartDateString());
            UIHelper.SetText(this.TextEndTime, MyData.GetEndDateString());
            // The ticket widget shows only for a positive DisplayTicketId, and the next check
            // avoids refreshing it when it is hidden or unassigned.
            UIHelper.SetActive(this.MyTicket, MyData.DisplayTicketId > 0);
            if (this.MyTicket != null && MyData.DisplayTicketId > 0)
            {
                this.MyTicket.Refresh(MyData.DisplayTicketId, 0);
            }
            // Asks for one icon per exchange entry. The loop below indexes ExangeList by the icon
            // index, so the returned list must not be longer than ExangeList.
            ExangeIcons = Container.GetComponentsInChildren(ExchangeIcon, MyData.ExangeList.Count);
            for(int i = 0; i < ExangeIcons.Count; ++i)
            {
                var icon = ExangeIcons[i];
                // Passes the position i as the icon's index, which the subclass later sends back
                // with the activity id in the exchange request.
                icon.Refresh(MyData.ExangeList[i], i, MyData.Id);
                icon.RefreshFrame(MyData.ItemFrame);
            }

            // Runs after all icons are filled, so overrides see the finished panel.
            this.OnRefresh();
        }

        public void RefreshCount()
        {
            if(ExangeIcons != null)
            {
                for(int i = 0; i < ExangeIcons.Count; ++i)
                {
                    // Hidden icons are skipped.
                    if( ExangeIcons[i].gameObject.activeSelf)
                    {
                        ExangeIcons[i].RefreshCount();
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override for layout-specific work after Refresh.
        /// </summary>
        public virtual void OnRefresh()
        {
        }
        #endregion
    }
}
