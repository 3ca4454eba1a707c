/*
 * Filters the IAP menu held by IapManager: it finds the current home monthly card, collects
 * package offers the player can still use, and shows one of them at random. A per-product "hidden
 * for today" flag is stored in PlayerPrefs as the date it was set.
 */
using ZalviMex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UGui;
using UnityEngine;
using Util;
using Iap;


public class IapProductData
{
    public string ProductId;
}

public class IapProductHelper
{
    /// <summary>
    /// 取得有效的首頁月卡
    /// </summary>
    /// <returns></returns>
    public static ShopProduct GetHomeMonthlyCard()
    {
        var iapManager = Util.FrameworkManager.GetFramework<IapManager>();
        // Returns null until the manager is initialized and has a non-empty menu.
        if (!iapManager.IsInitialized || iapManager.IapProducts == null || iapManager.IapProducts.Count == 0)
        {
            return null;
        }

        var now = DateTimeHelper.DateTimeNow;
        // Picks the first match in the menu's sorted order. Both time bounds are exclusive.
        return iapManager.IapProducts.Find(delegate(ShopProduct x){ 
            return x.IapProductType == EIapProductType.HomeMonthly && x.StartTime < now && x.EndTime > now;
        });
    }

    /// <summary>
    /// 顯示套裝商品
    /// </summary>
    public static void ShowPackageProduct()
    {
        //如果尚未教學完則不顯示
        var mng = FrameworkManager.GetFramework<TutorialManager>();
        if (!mng.IsTutorialFinished(E_TutorialFlag.EditTeam))
        {
            return;
        }

        var iapPackageProducts = IapProductHelper.GetValidPackageProducts();

        if (iapPackageProducts == null || iapPackageProducts.Count == 0)
        {
            return;
        }
        // Integer Random.Range excludes the upper bound. With 3 products the index is 0, 1 or 2.
        int i = UnityEngine.Random.Range (0, iapPackageProducts.Count);

        var prod = iapPackageProducts[i];
        var panel = CanvasControl.Instance.ShowPanel<ShopMonthlyPanel>("UGuiPrefabs/ShopMonthlyPanel");
        if (panel != null)
        {
            panel.Refresh(prod, true);
        }
    }

    public static List<ShopProduct> GetValidPackageProducts()
    {
        var iapManager = Util.FrameworkManager.GetFramework<IapManager>();
        // Returns null when no menu is available; an empty list means there is a menu but nothing
        // qualifies.
        if (!iapManager.IsInitialized || iapManager.IapProducts == null || iapManager.IapProducts.Count == 0)
        {
            return null;
        }

        var nowTime = DateTimeHelper.DateTimeNow;
        var iapPackageProducts = iapManager.IapProducts.FindAll(delegate(ShopProduct x)
        {
            return x.ShopType == EShopType.Crystal && x.IapProductType == EIapProductType.Package && nowTime > x.StartTime && nowTime < x.EndTime
                ;
        });
        // Removes, in order: offers hidden for today, offers whose limit status disallows buying,
        // and offers whose characters the player already owns.
        iapPackageProducts.RemoveAll(IsTodayOff);
        iapPackageProducts.RemoveAll(x => !x.GetLimitedStatus().IsAllowBuy);
        iapPackageProducts.RemoveAll(IsAlreadyHasAllCharacter);

        return iapPackageProducts;
    }

    public static void SetTodayOff(ShopProduct inProduct)
    {
        // Stores today's date under a key built from the product id.
        PlayerPrefs.SetString("TodayOff_" + inProduct.Id, DateTimeHelper.GetCurrentDate());
    }

    public static bool IsTodayOff(ShopProduct inProduct)
    {
        var strRet = PlayerPrefs.GetString("TodayOff_" + inProduct.Id, string.Empty);
        var dateNow = Util.DateTimeHelper.GetCurrentDate();

        // Matches only on the same date string, so the flag lapses by itself once GetCurrentDate
        // changes.
        return strRet == dateNow;
    }
    public static bool IsAlreadyHasAllCharacter(ShopProduct inProduct)
    {
        bool bHasCharacter = false;
        bool bHasAll = true;
        for (int i = 0; i < inProduct.Goods.Count; i++)
        {
            ShopGood good = inProduct.Goods[i];
            if (good.Kind == E_OwnerKind.Character)
            {
                bHasCharacter = true;
                bHasAll &= (ManagerSave.Player.FindCharacter(good.Id) != null);
            }
        }

        // True only when there is at least one character good and all of them are owned. Goods
        // [owned character, item] give true, [owned, unowned] give false, and items only give
        // false.
        return (bHasCharacter && bHasAll);
    }
}
