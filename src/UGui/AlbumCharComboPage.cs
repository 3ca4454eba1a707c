/*
 * Team-combo album page that ties a combo list to a detail view. Refresh rebuilds the list, shows
 * the first unit in sibling order in the detail and focuses it. Selecting a unit updates the
 * detail and the focus. Claiming a prize reports the combo to the server. On a valid callback it
 * sets the combo's album flag, applies and shows any reward, and re-sorts the list. It then
 * reselects the first unit and refreshes the album's new markers.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
    public class AlbumCharComboPage : MonoBehaviour
    {
        public AlbumComboList ComboList;
        public AlbumComboDetail  DetailPage;

        #region Public Methods

        public void Refresh()
        {
            ComboList.Refresh();
            // AlbumComboList moves units without a pending prize to the end. So whenever a
            // complete, unclaimed combo exists, it is the first child.
            AlbumComboUnit _first = ComboList.GetFistUnit();
            DetailPage.Refresh(_first.IconData);
            ComboList.SetFocus(_first);
        }

        public void OnSelectUnitClick(AlbumComboUnit inUnit)
        {
            UIAudioHelper.Play(eAudioType.Select);
            DetailPage.Refresh(inUnit.IconData);
            ComboList.SetFocus(inUnit);
        }

        public void OnGetPrizeClick(AlbumComboDetail inData)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            SendReportToServer(inData.IconData);
        }
        #endregion

        #region Private Method
        private void SendReportToServer(baseAlbumTeam inData)
        {
            ManagerConnect.AlbumConnect.Report(eAlbumType.Combo, inData.ID, 
            (JSONObject callback) =>
            {
                string _funcName = "AlbumReport";
                // If the server check fails, the handler stops here: no flag is set, no reward is
                // applied and the list is not refreshed.
                if (!ManagerInfo.ServerCallbackCheck(_funcName, callback, null)) { return; }

                // Update Flag
                ManagerSave.Flags.AddAlbumFlag(eAlbumType.Combo, inData.ID);

                // Update Reward
                if (callback["reward"].Count > 0)
                {
                    unitPlayer _player = ManagerSave.Player;
                    JSONObject _reward = callback["reward"];


                    LogParam _log = new LogParam();
                    _log.Event  = string.Empty;
                    _log.Action = "AlbumCharCombo";
                    _log.Label  = string.Empty;
                    _log.Value  = 0;
                    
                    // The reward is applied to the player's save first, and the returned
                    // RewardData is then shown in the reward panel.
                    RewardData _data = _player.UpdateReward(_reward, _log);
                    RewardPanel _rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                    _rewardPanel.Refresh(_data);
                }

                // Update Combo Icon
                ComboList.RefreshStatus();
                // The claimed combo has no pending prize now, so RefreshStatus has moved it toward
                // the end. Selection goes to whichever unit now comes first.
                OnSelectUnitClick(ComboList.GetFistUnit());
                ZalviMex.AlbumHelper.RefreshAlbumNew();
            });
        }
        #endregion
    }
}
