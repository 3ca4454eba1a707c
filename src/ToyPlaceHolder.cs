using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// One toy slot of the base: the toy placed in it (ShopItem, null when empty), the toy's picture
/// in the room, its status bar (the toy buff's state) and the number that floats up when the
/// toy pays out. Clicks go to the ToyPlaceManager above it.
/// </summary>
public class ToyPlaceHolder : MonoBehaviour
{
    /// <summary>
    /// A picture drawn with the panel that shows the slot (ToyPlaceManager.Resort sets it).
    /// </summary>
    public class ToyPicture : MonoBehaviour
    {
        public Image ImageIcon;
        public Canvas PanelCanvas;
    }

    /// <summary>
    /// A number that floats up and fades, coloured by the kind of payout (1 coin, 2 feed,
    /// 3 award).
    /// </summary>
    public class FloatNumber : MonoBehaviour
    {
        public Text TextNumber;
        public EnumColor KindColor;
        public float FloatHeight = 50f;
        public float FloatTime = 1f;

        public void ShowNumber(int inNumber, int inKind)
        {
            UIHelper.SetText(TextNumber, "+" + inNumber);
            UIHelper.SetEnum(KindColor, inKind);
            UIHelper.SetActive(this, true);
            Vector3 start = transform.localPosition;
            transform.DOLocalMoveY(start.y + FloatHeight, FloatTime).OnComplete(() =>
            {
                transform.localPosition = start;
                UIHelper.SetActive(this, false);
            });
        }
    }

    /// <summary>
    /// The slot's number, also the toy buff's index.
    /// </summary>
    public int Index;

    public ToyPicture Toy;
    public ToyPicture ToyStatus;
    public FloatNumber FloatText;
    public GameObject EmptyMark;

    /// <summary>
    /// The status picture of each E_ToyStatus.
    /// </summary>
    public EnumIcon StatusIcon;

    public float CollectTime = 0.5f;

    public unitShopItem ShopItem { get; protected set; }

    /// <summary>
    /// Puts inShopItem in the slot (null empties it) and redraws.
    /// </summary>
    public void Refresh(unitShopItem inShopItem)
    {
        ShopItem = inShopItem;
        Refresh();
    }

    /// <summary>
    /// Redraws from ShopItem and the toy buff.
    /// </summary>
    public void Refresh()
    {
        bool hasToy = ShopItem != null;
        UIHelper.SetActive(EmptyMark, !hasToy);
        UIHelper.SetActive(Toy, hasToy);
        UIHelper.SetActive(ToyStatus, hasToy);
        if (!hasToy)
        {
            return;
        }

        if (Toy != null && Toy.ImageIcon != null)
        {
            ManagerBundle.GameBundle.GetSpriteAsync(ShopItem.Icon, E_BundleKind.ShopItems, Toy.ImageIcon);
        }
        BuffData buff = ManagerSave.Player.Buffs.GetToyBuff(Index);
        UIHelper.SetEnum(StatusIcon, (int)(buff == null ? E_ToyStatus.Init : buff.ToyStatus));
    }

    /// <summary>
    /// The toy's collect animation (a jump); inFinished runs at its end.
    /// </summary>
    public void PlayCollect(Action inFinished)
    {
        if (Toy == null)
        {
            if (inFinished != null)
            {
                inFinished();
            }
            return;
        }
        Toy.transform.DOPunchPosition(Vector3.up * 20f, CollectTime).OnComplete(() =>
        {
            if (inFinished != null)
            {
                inFinished();
            }
        });
    }

    public void OnPlaceHolderClicked()
    {
        ToyPlaceManager manager = GetComponentInParent<ToyPlaceManager>();
        if (manager != null)
        {
            manager.OnPlaceHolderClicked(this);
        }
    }

    public void OnToyClicked()
    {
        ToyPlaceManager manager = GetComponentInParent<ToyPlaceManager>();
        if (manager != null)
        {
            manager.OnToyInBaseClicked(this);
        }
    }

    public void OnToyStatusClicked()
    {
        ToyPlaceManager manager = GetComponentInParent<ToyPlaceManager>();
        if (manager != null)
        {
            manager.OnToyStatusClicked(this);
        }
    }
}
