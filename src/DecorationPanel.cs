using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The pet room's decorations: buys a decoration (/decoration/buy) or puts it up
/// (/decoration/setup), and shows the result in the room.
/// </summary>
public class DecorationPanel : BaseUiPanel
{
    public Text TextCount;

    public List<baseDecoration> Decorations { get; protected set; }

    public void Refresh()
    {
        Decorations = ManagerData.GameData.GetDecorations();
        UIHelper.SetText(TextCount, Decorations.Count.ToString());
    }

    public void OnButtonBuyClicked(int inDecorationId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        baseDecoration decoration = ManagerData.GameData.GetDecoration(inDecorationId);
        ManagerConnect.Shop.RequestDecorationBuy(decoration, (inResult, inResponse) =>
        {
            if (inResult)
            {
                Refresh();
                SystemSwitchHelper.RefreshInspectCount();
            }
        });
    }

    public void OnButtonApplyClicked(int inDecorationId)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        baseDecoration decoration = ManagerData.GameData.GetDecoration(inDecorationId);
        ManagerConnect.Shop.RequestDecorationApply(decoration, (inResult, inResponse) =>
        {
            if (inResult && MainGameBasePanel.Instance != null && MainGameBasePanel.Instance.DecorationManager != null)
            {
                MainGameBasePanel.Instance.DecorationManager.Show(decoration);
            }
        });
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
