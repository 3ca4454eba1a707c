using System.Collections.Generic;
using UnityEngine;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Guild page of the research products (ConnectGuild.RequestProductList); investing in one sends
/// RequestInvest.
/// </summary>
public class GuildItemPage : MonoBehaviour
{
    public List<GuildProductInfo> Products { get; protected set; }

    public void Refresh()
    {
        ManagerConnect.Guild.RequestProductList((inResult, inResponse) =>
        {
            if (inResult)
            {
                Products = inResponse.product_list;
            }
        });
    }

    public void OnButtonInvestClicked(int inProductId, int inInvestType)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        ManagerConnect.Guild.RequestInvest(inProductId, inInvestType, (inResult, inResponse) =>
        {
            if (inResult)
            {
                Products = inResponse.product_list;
            }
        });
    }
}
