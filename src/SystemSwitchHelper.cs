using System;
using UGui;

/// <summary>
/// Whether a game system is open to the player, and the screens that systems open from several
/// places (shop, backpack, equipment reform) with the messages that go with them.
/// </summary>
public static class SystemSwitchHelper
{
    /// <summary>
    /// Set by the sign-in scene's SkipSystemLock switch (a development switch): every system is
    /// open.
    /// </summary>
    public static bool ByPassLock;

    /// <summary>
    /// A system is locked while the system switch table turns it off, or while the event that
    /// unlocks it (EventLockerTableData, keyed by the system's name) is not done.
    /// </summary>
    public static bool IsLock(eSystemSwitchType inType)
    {
        if (ByPassLock)
        {
            return false;
        }
        if (SystemSwitchTableData.IsSwitchOff(inType))
        {
            return true;
        }
        int eventId = EventLockerTableData.GetEventId(inType.ToString());
        return !Util.EventHelper.CheckEventHasDone(eventId);
    }

    public static void ShowLockMessage()
    {
        MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("SystemSwitch_Lock"), null);
    }

    /// <summary>
    /// The player has too little of inKind: crystals and coins are bought in the shop, so the
    /// player is asked to go there; for anything else the lack is told.
    /// </summary>
    public static void ShowNotEnough(E_OwnerKind inKind)
    {
        switch (inKind)
        {
            case E_OwnerKind.Crystal:
                AskShowShopPanel("Connect_NoCrystalAndAsk", ShopPanel.EShopPage.Crystal);
                break;
            case E_OwnerKind.Coin:
                AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage);
                break;
            case E_OwnerKind.Ticket:
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Connect_TicketNotEnough"), null);
                break;
            default:
                string name = LocalizeManager.Instance.GetMessage("OwnerKind_" + (int)inKind);
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, string.Format(LocalizeManager.Instance.GetMessage("Message_OwnerKind_Not_Enough"), name), null);
                break;
        }
    }

    /// <summary>
    /// Opens the shop at inPage; inCloseCallback runs when the shop closes.
    /// </summary>
    public static void ShowShopPanel(ShopPanel.EShopPage inPage, Action inCloseCallback = null)
    {
        ShopPanel panel = CanvasControl.Instance.ShowPanel<ShopPanel>(ShopPanel.Name);
        if (panel != null)
        {
            panel.Refresh(inPage, inCloseCallback);
        }
    }

    /// <summary>
    /// Asks with message inMessageKey whether to go to the shop at inPage. inCallback runs when
    /// the shop closes, or at once when the player declines.
    /// </summary>
    public static void AskShowShopPanel(string inMessageKey, ShopPanel.EShopPage inPage, Action inCallback = null)
    {
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage(inMessageKey), (bool inYes) =>
        {
            if (inYes)
            {
                ShowShopPanel(inPage, inCallback);
            }
            else if (inCallback != null)
            {
                inCallback();
            }
        });
    }

    public static void ShowBackpackPanel(BackpackPanel.eBackpackPage inPage)
    {
        BackpackPanel panel = CanvasControl.Instance.ShowPanel<BackpackPanel>("UGuiPrefabs/BackpackPanel");
        if (panel != null)
        {
            panel.SetDefaultPage((int)inPage);
        }
    }

    /// <summary>
    /// Opens the equipment reform screen, focused on the first equipment.
    /// </summary>
    public static void ShowEquipReformPanel()
    {
        CanvasControl.Instance.ShowPanel<EquipReformPanel>(EquipReformPanel.Name).Refresh(null, null);
    }

    /// <summary>
    /// The coin and crystal counts on the header (InspectPanel), after the shop or another screen
    /// changed them.
    /// </summary>
    public static void RefreshInspectCount()
    {
        InspectPanel panel = CanvasControl.Instance.FindPanel<InspectPanel>();
        if (panel != null)
        {
            panel.UpdateCount();
        }
    }
}
