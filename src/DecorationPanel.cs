using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The pet room's decorations: lists the Decoration rows with their prices and the owned ones
/// marked; buys the one picked (/decoration/buy) or puts it up (/decoration/setup), and shows the
/// result in the room.
/// </summary>
public class DecorationPanel : BaseUiPanel
{
    public Text TextCount;
    public DecorationIcon IconPrefab;
    public GridLayoutGroup Container;

    public List<baseDecoration> Decorations { get; protected set; }

    public void Refresh()
    {
        Decorations = ManagerData.GameData.GetDecorations();
        UIHelper.SetText(TextCount, Decorations.Count.ToString());
        // The loop takes one icon per decoration, so this call must give at least
        // Decorations.Count icons.
        List<DecorationIcon> icons = Container.gameObject.GetComponentsInChildren(IconPrefab, Decorations.Count);
        for (int i = 0; i < Decorations.Count; i++)
        {
            icons[i].SetData(Decorations[i]);
        }
    }

    public void OnButtonBuyClicked(DecorationIcon inIcon)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        // The decoration is read before the request, so the callback works on the one picked even
        // if the icon is reused meanwhile.
        baseDecoration decoration = inIcon.Decoration;
        ManagerConnect.Shop.RequestDecorationBuy(decoration, (inResult, inResponse) =>
        {
            if (inResult)
            {
                // Only on success: a failed buy leaves the list and the counts as they were.
                Refresh();
                SystemSwitchHelper.RefreshInspectCount();
            }
        });
    }

    public void OnButtonApplyClicked(DecorationIcon inIcon)
    {
        UIAudioHelper.Play(eAudioType.Enter);
        baseDecoration decoration = inIcon.Decoration;
        ManagerConnect.Shop.RequestDecorationApply(decoration, (inResult, inResponse) =>
        {
            // Without the main panel or its DecorationManager the setup is still sent, but the
            // room is not redrawn.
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
