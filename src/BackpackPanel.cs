using System;
using System.Collections.Generic;
using UnityEngine;
using UGui;

/// <summary>
/// The backpack: one page per kind of belonging. In toy-choose mode (ShowToyChoose) it opens on
/// the toy page and hands the toy the player picks to the caller.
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
    }

    /// <summary>
    /// The toys shown on the toy page: those not placed in a slot yet, one icon each.
    /// </summary>
    public List<unitShopItem> Toys { get; protected set; }

    public GeneralIcon ToyIconPrefab;
    public GameObject ToyContainer;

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
        if ((eBackpackPage)inPageIndex == eBackpackPage.Toy)
        {
            Toys = ManagerSave.Player.ShopItems.FindAll(x => !x.IsInToySlot);
            List<GeneralIcon> icons = ToyContainer.GetComponentsInChildren<GeneralIcon>(ToyIconPrefab, Toys.Count);
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].UseCase = GeneralIcon.EUseCase.Full;
                icons[i].Refresh(Toys[i]);
            }
        }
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
