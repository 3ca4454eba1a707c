/*
 * Handles clicks on a single-exchange activity panel. Before it sends an exchange request to the
 * server, it checks that the icon still has exchanges left and enough tickets. On success it logs
 * the exchange, applies the reward to the player, lowers the saved available count, and redraws
 * the counts on visible icons.
 */
using System;

using DG.Tweening;

using ZalviMex.NetworkData;



using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UGui
{
    public class ActivityDetailExangeOne : ActivityDetailBase
    {
        #region <--Variables-->

        public RectTransform BannerTran;
        public RectTransform PatternTran;
        public ScrollRect MyScroll;
        #endregion

        #region <--Methods-->

        public override void OnRefresh()
        {
        }

        public void OnIconClicked(ActivityExangeIcon inIcon)
        {
            if(inIcon == null)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);

            // The count check runs first, so when both checks fail the player sees the count
            // message, not the ticket message.
            if(inIcon.GetAvaliableCount() == 0)
            {
                MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Notice, "SpecialExchangePanel_NotEnougthCount");
                return;
            }
            if(inIcon.IsEnougth == false)
            {

                MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Notice, "SpecialExchangePanel_NotEnougthTicket");
                return;
            }

            // The reply is handled in the delegate; nothing local changes before the server
            // answers.
            ManagerConnect.ActivityRankingInfo.RequestActivityExange(inIcon.MyActivityId, inIcon.MyIndex, delegate (bool ret, ResponseActivityExange response)
                {
                    // On failure, local data and icons are left as they were.
                    if(ret == false)
                    {
                        return;
                    }

                    var logParam = new LogParam();
                    logParam.Event = eTrackerEvent.SpecialExchange.ToString();
                    logParam.Action = "RequestExange";
                    // Label is activity id and icon index joined by a semicolon; for activity 12
                    // and index 3 it is "12;3".
                    logParam.Label = string.Format("{0};{1}",inIcon.MyActivityId, inIcon.MyIndex);
                    logParam.Value = 0;

                    // update player data
                    ZalviMex.RewardPanelHelper.UpdatePlayerAndShowPanel(response.reward, logParam);

                    // Update activity data
                    ManagerSave.Player.ActivityExchange.ReduceAvaliableCount(inIcon.MyActivityId, inIcon.MyIndex);

                    // refresh count
                    for (int i = 0; i < ExangeIcons.Count; ++i)
                    {
                        // Runs after ReduceAvaliableCount, so the icons show the lowered count;
                        // hidden icons are skipped.
                        if (ExangeIcons[i].gameObject.activeSelf)
                        {
                            ExangeIcons[i].RefreshCount();
                        }
                    }
                });
        }


        #endregion
    }
}
