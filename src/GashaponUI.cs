using UnityEngine;
using UGui;

/// <summary>
/// One gacha machine: its lottery and the costs of a single and a multi draw.
/// </summary>
public class GashaponUI : MonoBehaviour
{
    public CostUI SingleShotCostUi;
    public CostUI MultiShotCostUi;

    public baseLottery Data { get; protected set; }

    /// <summary>
    /// The machine's place among the machines shown.
    /// </summary>
    public int Index { get; protected set; }

    public void Refresh(baseLottery inData, int inIndex)
    {
        Data = inData;
        Index = inIndex;
        RefreshCost();
    }

    /// <summary>
    /// Redraws both costs from the lottery and the player's current balance. The single draw is
    /// free while the gacha tutorial runs.
    /// </summary>
    public void RefreshCost()
    {
        if (Data == null)
        {
            return;
        }
        if (SingleShotCostUi != null)
        {
            SingleShotCostUi.Refresh(new CostParam
            {
                OriginCostKind = Data.CostType,
                OriginPrice = Data.OnShotCostValue,
                Price = Data.OnShotCostValue,
                TicketId = Data.TicketId,
                OriginTicketCount = Data.OneShotTicketCount,
                TicketCount = Data.OneShotTicketCount,
                CheckTutorial = true,
            });
        }
        if (MultiShotCostUi != null)
        {
            MultiShotCostUi.Refresh(new CostParam
            {
                OriginCostKind = Data.CostType,
                OriginPrice = Data.MutiShotCostVale,
                Price = Data.MutiShotCostVale,
                TicketId = Data.TicketId,
                OriginTicketCount = Data.MultiShotTicketCount,
                TicketCount = Data.MultiShotTicketCount,
                CheckTutorial = false,
            });
        }
    }
}
