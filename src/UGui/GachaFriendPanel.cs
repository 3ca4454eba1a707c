/*
 * Runs the friend-coin gacha. Refresh picks the first gacha in the game data that is within its
 * time window and costs FriendCoin, then binds it to GashaponUi; when none is left, it shows a
 * warning that closes the panel. The single and multi draw buttons go through CheckDoGacha, which
 * checks the cost and asks for confirmation unless the draw is a tutorial freebie. DoGacha then
 * sends the request with action 0 for single or 1 for multi. A successful draw opens
 * GachaFriendResultPanel with a GachaSourceParam so the same draw can be repeated there, and the
 * shown cost is refreshed both after the draw and when that panel closes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using ZalviMex.NetworkData;
using Util;
using UGui;
using MessageBox = UGui.MessageBox;
using MessageBoxHelper = UGui.MessageBoxHelper;

public class GachaFriendPanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/GachaFriendPanel";

    public GashaponUI GashaponUi;

    public void Refresh()
    {
        var gachaList = ManagerData.GameData.GetRealGacha();
        // Entries that are out of their time window or cost something other than friend coins are
        // dropped, so gachaList[0] is the first usable gacha.
        gachaList.RemoveAll(x => !x.IsTimeValid() || x.CostType != E_CostKind.FriendCoin);
        if (gachaList.Count > 0)
        {
            GashaponUi.Refresh(gachaList[0], 0);
        }
        else
        {
            MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Warning, LocalizeManager.Instance.GetMessage("GachaFriendPanel_NoData"), () =>
            {
                ClosePanel();
            });
        }
    }

    public void OnButtonClockClicked()
    {
        UIAudioHelper.Play(UGui.eAudioType.Cancel);
        ClosePanel();
    }
    public void OnButtonDetailClicked(GashaponUI inUi)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        var panel = CanvasControl.Instance.ShowPanel<GachaFriendDetailPanel>("UGuiPrefabs/GachaFriendDetailPanel");
        if (panel != null)
            panel.Refresh(inUi.Data);
    }

    public void OnButtonSingleShotClicked(GashaponUI inUi)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        CheckDoGacha(inUi, true);
    }
    public void OnButtonMultiShotClicked(GashaponUI inUi)
    {
        UIAudioHelper.Play(UGui.eAudioType.Enter);
        CheckDoGacha(inUi, false);
    }

    private void CheckDoGacha(GashaponUI inUi, bool inSingle)
    {
        if (inUi == null || inUi.Data == null)
            return;

        var costUi = inSingle ? inUi.SingleShotCostUi : inUi.MultiShotCostUi;
        if (costUi == null)
            return;

        // A tutorial freebie passes even when the balance is short. Otherwise the not-enough
        // prompt for the resolved cost kind is shown and nothing is requested.
        if (!costUi.IsEnough && !costUi.FreeOnTutorial)
        {
            SystemSwitchHelper.ShowNotEnough(costUi.FinalKind);
            return;
        }
        string showMessage = LocalizeManager.Instance.GetMessage("GachaPanel_AskDoGachaStart");
        // The count passed is 1 for a single shot or the gacha's MutiShotCount. CheckAllowTrade
        // receives showMessage by ref, so the confirm box shows whatever text it leaves there.
        if (costUi.CheckAllowTrade(ref showMessage, inSingle ? 1 : inUi.Data.MutiShotCount))
        {
            if (costUi.FreeOnTutorial)
            {
                DoGacha(inUi.Data, inSingle ? 0 : 1);
            }
            else
            {
                var param = new PlayerHaveUI.OwnerKindParam { Kind = costUi.FinalKind, Id = costUi.Param.TicketId };
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("GachaPanel_Title"), showMessage, (result) =>
                {
                    if (result)
                    {
                        DoGacha(inUi.Data, inSingle ? 0 : 1);
                    }
                }, param);
            }
        }
    }

    private void DoGacha(baseLottery inData, int inActionType = 0)
    {
        ManagerConnect.Gacha.RequestDoGacha(inData.ID, inActionType, (result, response) =>
        {
            if (!result)
                return;
            GashaponUi.RefreshCost();
            // Recording the source type, gacha id and action lets the result panel rebuild the
            // cost and repeat exactly this draw.
            GachaSourceParam param = new GachaSourceParam { Type = GachaSourceParam.EGachaSourceType.Lottery, Id = inData.ID, Action = inActionType };
            var panel = CanvasControl.Instance.ShowPanel<GachaFriendResultPanel>(GachaFriendResultPanel.Name);
            panel.Refresh(response.reward, param);
            // The result panel can draw again on its own, so the cost shown here is refreshed once
            // more when it closes.
            panel.CloseCallback = () => GashaponUi.RefreshCost();
        });
    }
}

namespace UGui
{
    public class GachaFriendResultPanel : GachaResultPanel
    {
        public const string Name = "UGuiPrefabs/GachaFriendResultPanel";

        public TweenPosition[] TweenerMoveList;
        public TweenRotation[] TweenerRotationList;

        /// <summary>
        /// Replays every move and rotation tween from its start. The base result panel calls this
        /// from Refresh just before playback, so each new result restarts the motion.
        /// </summary>
        public override void RestartTween()
        {
            foreach (var tweener in TweenerMoveList)
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
            foreach (var tweener in TweenerRotationList)
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }
    }
}
