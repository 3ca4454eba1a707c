/*
 * Applies a reward to the player and shows RewardPanel. The panel's refresh callback then shows
 * the bonding-activation panel and the optional callback. For a null or empty reward, nothing is
 * applied or shown and the callback runs at once, so callers can always chain on it.
 */
using System;

using Obrivel;

using ZalviMex.NetworkData;

using UGui;

using UnityEngine;

namespace ZalviMex
{
    public class RewardPanelHelper
    {
        public static void UpdatePlayerAndShowPanel(RewardData inReward, LogParam inLog = null, Action _callback = null)
        {
            if (inReward != null && inReward.info != null && inReward.info.Count > 0)
            {
                ManagerSave.Player.UpdateReward(inReward, inLog);

                // The reward is applied before the panel is shown.
                var rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                rewardPanel.Refresh(inReward, () =>
                {
                    var infos = AlbumHelper.CreateBondingInfo(inReward);
                    AlbumHelper.ShowBondingActivePanel(infos, null);
                    if (_callback != null) _callback();
                });
            }
            else
            {
                if (_callback != null) _callback();
            }
        }
    }
}
