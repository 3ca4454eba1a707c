using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the research products (ConnectGuild.RequestProductList), a line each with the
/// item it gives and its level; investing in one (RequestInvest) pays one of the donations of
/// GuildItemTableData; the daily reward (RequestTodayReward) gives the items of today's list.
/// </summary>
public class GuildItemPage : MonoBehaviour
{
    public GameObject ProductContainer;
    public Text ProductPrefab;
    public Text TextToday;

    public List<GuildProductInfo> Products { get; protected set; }

    public void Refresh()
    {
        ManagerConnect.Guild.RequestProductList((inResult, inResponse) =>
        {
            if (inResult)
            {
                Show(inResponse);
            }
        });
    }

    /// <summary>Invests in the product with the donation of that GuildItemTableData id.</summary>
    public void OnButtonInvestClicked(int inProductId, int inInvestType)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // The invest type is the table id as a string, e.g. 2 gives "2".
        GuildItemTableData donation = GuildItemTableData.GetTableData(inInvestType.ToString());
        // Only a crystal cost is checked here; a missing row or another cost kind is sent as it
        // is, and the server's answer decides.
        if (donation != null && donation.eCostType == E_CostKind.Crystal && ManagerSave.Player.PlayerCrystal < donation.CostCount)
        {
            MessageBoxHelper.CrystalNotEnougth();
            return;
        }
        ManagerConnect.Guild.RequestInvest(inProductId, inInvestType, (inResult, inResponse) =>
        {
            if (inResult)
            {
                // The invest answer carries the product list, so the lines are redrawn from it
                // without another request.
                Show(inResponse);
            }
            else if (inResponse != null)
            {
                // A failure without a response shows nothing.
                ManagerInfo.ShowServerErrorMessage(inResponse.error);
            }
        });
    }

    /// <summary>Takes today's reward: the reward panel shows it.</summary>
    public void OnButtonRewardClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestTodayReward(inResult =>
        {
            string error = LocalizeManager.Instance.GetMessage("EventObj_Error");
            // When the check fails nothing below runs: no reward, no tab hint and no today text.
            if (!ManagerInfo.ServerCallbackCheck(error, inResult))
            {
                return;
            }
            // A success without a "reward" field still renews the home tips and the today text.
            if (inResult.HasField("reward"))
            {
                RewardData reward = ManagerSave.Player.UpdateReward(inResult["reward"], new LogParam { Event = eTrackerEvent.Guild.ToString(), Action = "GuildReward", Label = string.Empty, Value = 0 });
                RewardPanel panel = CanvasControl.Instance.ShowPanel<RewardPanel>(RewardPanel.Name);
                if (panel != null)
                {
                    panel.Refresh(reward);
                }
            }
            GuildHomePanel home = CanvasControl.Instance.FindPanel<GuildHomePanel>();
            if (home != null)
            {
                home.RenewRewardTips();
            }
            ShowToday();
        });
    }

    void Show(ResponseGetProduct inResponse)
    {
        // A null list is taken as empty, which clears the lines.
        Products = inResponse.product_list ?? new List<GuildProductInfo>();
        // The loop indexes Products by line, so this call must give no more lines than there are
        // products.
        List<Text> lines = ProductContainer.GetComponentsInChildren<Text>(ProductPrefab, Products.Count);
        for (int i = 0; i < lines.Count; i++)
        {
            GuildProductInfo product = Products[i];
            // An unknown item leaves the name empty in the line.
            baseItem item = ManagerData.GameData.GetItem(ManagerData.GameData.GetGuildItemIdByProduct(product.product_id));
            UIHelper.SetText(lines[i], string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_ProductLine"), product.product_id, item == null ? string.Empty : item.Name, product.product_lv, product.product_exp));
        }
        ShowToday();
    }

    /// <summary>Whether today's reward can still be taken.</summary>
    void ShowToday()
    {
        UIHelper.SetText(TextToday, LocalizeManager.Instance.GetMessage(ManagerSave.Player.GuildInfo.CanGetReward ? "GuildPanel_RewardReady" : "GuildPanel_RewardTaken"));
    }
}
