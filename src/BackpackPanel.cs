using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The backpack: one page per kind of belonging. The equipment page also sells the equipment the
/// player picks (ConnectRevision.RequestEquipSell). In toy-choose mode (ShowToyChoose) it opens
/// on the toy page and hands the toy the player picks to the caller. The ticket page lists the
/// tickets whose row shows in the backpack; a lottery ticket is used there for a draw.
/// </summary>
public class BackpackPanel : BaseZalviMexPanel
{
    /// <summary>
    /// Page indices of SetDefaultPage.
    /// </summary>
    public enum eBackpackPage
    {
        Equip,
        Item,
        Material,
        Toy,
        Ticket,
    }

    /// <summary>
    /// The toys shown on the toy page: those not placed in a slot yet, one icon each.
    /// </summary>
    public List<unitShopItem> Toys { get; protected set; }

    /// <summary>
    /// The lists of the equipment, item, material and toy pages.
    /// </summary>
    public GeneralIconListUI EquipListUi;
    public GeneralIconListUI ItemListUi;
    public GeneralIconListUI MaterialListUi;
    public GeneralIconListUI ToyListUi;
    public GeneralIconListUI TicketListUi;
    public Button ButtonSell;

    /// <summary>
    /// The equipment picked for sale (none that a character wears).
    /// </summary>
    public List<unitEquip> SellEquips { get; protected set; }

    private Action<unitShopItem> _onToyChosen;

    /// <summary>
    /// Shows the toy page; inOnChosen gets the picked toy, or null when the panel closes
    /// without a pick.
    /// </summary>
    public void ShowToyChoose(Action<unitShopItem> inOnChosen)
    {
        _onToyChosen = inOnChosen;
        SetDefaultPage((int)eBackpackPage.Toy);
    }

    protected override void OnPageShow(int inPageIndex)
    {
        eBackpackPage page = (eBackpackPage)inPageIndex;
        UIHelper.SetActive(EquipListUi, page == eBackpackPage.Equip);
        UIHelper.SetActive(ItemListUi, page == eBackpackPage.Item);
        UIHelper.SetActive(MaterialListUi, page == eBackpackPage.Material);
        UIHelper.SetActive(ToyListUi, page == eBackpackPage.Toy);
        UIHelper.SetActive(TicketListUi, page == eBackpackPage.Ticket);
        UIHelper.SetActive(ButtonSell, page == eBackpackPage.Equip);
        switch (page)
        {
            case eBackpackPage.Equip:
                SellEquips = new List<unitEquip>();
                EquipListUi.Refresh(ManagerSave.Player.Equips);
                UIHelper.SetInteractable(ButtonSell, false);
                break;
            case eBackpackPage.Item:
                ItemListUi.Refresh(ManagerSave.Player.Items);
                break;
            case eBackpackPage.Material:
                MaterialListUi.Refresh(ManagerSave.Player.Materials);
                break;
            case eBackpackPage.Toy:
                Toys = ManagerSave.Player.ShopItems.FindAll(x => !x.IsInToySlot);
                ToyListUi.Refresh(Toys);
                break;
            case eBackpackPage.Ticket:
                TicketListUi.Refresh(ManagerSave.Player.Tickets.FindAll(x => x.Info.ShowInBackpack && x.Count > 0));
                break;
        }
    }

    /// <summary>
    /// An equipment of the equipment page is picked for sale, or put back; one a character wears
    /// cannot be sold.
    /// </summary>
    public void OnEquipIconClicked(GeneralIcon inIcon)
    {
        UIAudioHelper.Play(eAudioType.Select);
        if (inIcon == null || inIcon.EquipData == null)
        {
            return;
        }
        if (inIcon.EquipData.IsEquiped)
        {
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Backpack_SellEquiped"));
            return;
        }
        inIcon.Selected = !inIcon.Selected;
        if (inIcon.Selected)
        {
            SellEquips.Add(inIcon.EquipData);
        }
        else
        {
            SellEquips.Remove(inIcon.EquipData);
        }
        UIHelper.SetInteractable(ButtonSell, SellEquips.Count > 0);
    }

    /// <summary>
    /// Sells the picked equipment after the player agrees; the coins it brought are shown.
    /// </summary>
    public void OnButtonSellClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        if (SellEquips == null || SellEquips.Count == 0)
        {
            return;
        }
        string question = string.Format(LocalizeManager.Instance.GetMessage("Backpack_SellQuestion"), SellEquips.Count);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, question, (bool inYes) =>
        {
            if (!inYes)
            {
                return;
            }
            ManagerConnect.Revision.RequestEquipSell(SellEquips.ConvertAll(x => x.UUID), (bool inSuccess, ZalviMex.NetworkData.ResponseEquipSell inResponse) =>
            {
                if (!inSuccess)
                {
                    return;
                }
                SystemSwitchHelper.RefreshInspectCount();
                OnPageShow((int)eBackpackPage.Equip);
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, string.Format(LocalizeManager.Instance.GetMessage("Backpack_SellDone"), inResponse.list.Count, inResponse.CoinDiff));
            });
        }, new PlayerHaveUI.OwnerKindParam { Kind = E_OwnerKind.Coin });
    }

    /// <summary>
    /// A toy's icon on the toy page was picked.
    /// </summary>
    public void OnToyClicked(GeneralIcon inIcon)
    {
        unitShopItem inToy = inIcon.GetData<unitShopItem>();
        UIAudioHelper.Play(eAudioType.Enter);
        Action<unitShopItem> onChosen = _onToyChosen;
        _onToyChosen = null;
        ClosePanel(() =>
        {
            if (onChosen != null)
            {
                onChosen(inToy);
            }
        });
    }

    /// <summary>
    /// A ticket of the ticket page was picked: a lottery ticket draws its lottery once
    /// (ConnectShop.RequestUseTicket) and the result shows; other tickets are not used here.
    /// </summary>
    public void OnTicketClicked(GeneralIcon inIcon)
    {
        unitTicket ticket = inIcon.GetData<unitTicket>();
        if (ticket == null || ticket.Info.LotteryId == 0)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Shop.RequestUseTicket(ticket.ID, (bool inSuccess, ZalviMex.NetworkData.ResponseUseTicket inResponse) =>
        {
            if (!inSuccess)
            {
                return;
            }
            OnPageShow((int)eBackpackPage.Ticket);
            GachaResultPanel panel = CanvasControl.Instance.ShowPanel<GachaResultPanel>(GachaResultPanel.Name);
            panel.Refresh(inResponse.reward, new GachaSourceParam { Type = GachaSourceParam.EGachaSourceType.Ticket, Id = ticket.ID });
            panel.CloseCallback = () => OnPageShow((int)eBackpackPage.Ticket);
        });
    }

    protected override void OnPanelClose()
    {
        Action<unitShopItem> onChosen = _onToyChosen;
        _onToyChosen = null;
        ClosePanel(() =>
        {
            if (onChosen != null)
            {
                onChosen(null);
            }
        });
    }
}
