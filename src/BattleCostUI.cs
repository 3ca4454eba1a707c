/*
 * Shows the cost of entering a battle, as a ticket icon when the battle uses a ticket and a
 * biscuit icon otherwise, and lets the player get more when short. While enabled it rechecks
 * affordability once per second, so the add button and cost colour follow the player's holdings.
 */
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class BattleCostUI : MonoBehaviour
{
    public unitBattleInfo Data { get; protected set; }

    public Button ButtonAdd;
    public Image ImageAdd;
    public Image ImageBiscuit;
    public Image ImageTicket;
    public Text TextCost;
    public TextColor TextCostColor;

    private void OnEnable()
    {
        // The IsInvoking guard keeps repeated enables from stacking a second repeating call.
        if (!IsInvoking("UpdateCountdown"))
            InvokeRepeating("UpdateCountdown", 0, 1);
    }

    private void OnDisable()
    {
        if (IsInvoking("UpdateCountdown"))
            CancelInvoke("UpdateCountdown");
    }

    void UpdateCountdown()
    {
        CheckEnough();
    }

    public void Refresh(unitBattleInfo inData)
    {
        Data = inData;

        if (Data.TicketId > 0)
        {
            ImageTicket.SetActive(true);
            ImageBiscuit.SetActive(false);

            var ticket = ManagerData.GameData.GetTicket(Data.TicketId);
            if (ticket != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(ticket.IconId, E_BundleKind.Icon_Tickets, ImageTicket, true);
            }
        }
        else
        {
            ImageTicket.SetActive(false);
            ImageBiscuit.SetActive(true);
        }

        CheckEnough();
        TextCost.SetText(Data.Biscuit.ToString());
    }

    public void CheckEnough()
    {
        // An ID of zero or less skips the check and leaves the previous colour and button state.
        if (Data.ID <= 0) return;

        bool isEnough = BattlePrepareHelper.CheckCostEnough(Data.ID, Data.eDifficulty, false);

        if (TextCostColor != null)
            TextCostColor.UseForceColor = !isEnough;

            ImageAdd.SetActive(!isEnough);
            ButtonAdd.SetInteractable(!isEnough);
    }

    public void OnButtonAddClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

        if(Data.TicketId > 0)
        {
            // Ticket battles show the ticket-shortage message; other battles open the crystal
            // package shop page.
            MessageBoxHelper.ShowTicketNotEnougth(Data.TicketId, b =>
            {
            });
        }
        else
        {
            SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.CrystalPackage);
        }
    }
}
