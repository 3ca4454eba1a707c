using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// One decoration of DecorationPanel's list: its picture, its price and whether the player owns
/// it. Its buttons buy it or put it up through the DecorationPanel above it.
/// </summary>
public class DecorationIcon : BaseChildComponent
{
    public Image ImageIcon;
    public CostUI CostUi;
    public Text LabelOwned;

    public baseDecoration Decoration { get { return Data as baseDecoration; } }

    public override void OnRefresh()
    {
        ManagerBundle.GameBundle.GetSpriteAsync(Decoration.PictureId, E_BundleKind.Base, ImageIcon);
        CostUi.Refresh(new CostParam { OriginCostKind = Decoration.CostKind, OriginPrice = Decoration.Price, Price = Decoration.Price });
        UIHelper.SetActive(LabelOwned, ManagerSave.Player.Decorations.Contains(Decoration.Id));
        UIHelper.SetText(LabelOwned, LocalizeManager.Instance.GetMessage("Label_Owned"));
    }

    public void OnButtonBuyClicked()
    {
        GetComponentInParent<DecorationPanel>().OnButtonBuyClicked(this);
    }

    public void OnButtonApplyClicked()
    {
        GetComponentInParent<DecorationPanel>().OnButtonApplyClicked(this);
    }
}
