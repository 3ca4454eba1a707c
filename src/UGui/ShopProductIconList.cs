/*
 * Fills a shop page with product icons. The crystal page goes through the IAP manager and its
 * store initialization, while other pages read their products from game data. RefreshProducts
 * filters out products that are disabled, out of their time window, coupons or otherwise not
 * shown, lays out one icon per remaining product, and adds one extra MOL/Gamedash point icon at
 * the end when that Android payment mode is active on the crystal page. Store re-initialization is
 * throttled to once every few seconds unless ForceRefreshIapMenu is called.
 */
#region Using Directives


using UnityEngine;


using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Iap;
using Util;
using DG.Tweening;

#endregion

namespace UGui
{
    public class ShopProductIconList : MonoBehaviour
    {
        #region <--Variables-->

        public List<ShopProductIcon> Icons { get; protected set; }
        public List<ShopProduct> Datas { get; protected set; }

        public ShopProductIcon IconPrefab;
        public GameObject Container;
        public Image ImageIapLoading;
        public Text TextIapNotReady;

        public EShopType Page { get; protected set; }

        /// <summary>
        /// Filled once from the prefab, then used to name icons by index.
        /// </summary>
        private string _prefabName = string.Empty;

        /// <summary>
        /// Realtime of the last store initialization. Starting at 0 means the first throttle check
        /// passes only once the realtime clock has reached RefreshMenuTime.
        /// </summary>
        private float LastRefreshTime = 0;
        /// <summary>
        /// Minimum seconds between store initializations made through RefreshCrystalPage.
        /// </summary>
        private float RefreshMenuTime = 5f;

        #endregion

        #region <--Methods-->
        public void Refresh(EShopType inShopType)
        {
            if(string.IsNullOrEmpty(_prefabName))
            {
                _prefabName = IconPrefab.name;
            }
            Page = inShopType;
            
            // Both IAP indicators start hidden; RefreshCrystalPage turns the loading image back
            // on.
            UIHelper.SetActive(this.ImageIapLoading, false);
            UIHelper.SetActive(this.TextIapNotReady, false);
 
            if(inShopType == EShopType.Crystal)
            {
                RefreshCrystalPage();
            }
            else
            {
                RefreshProducts( ManagerData.GameData.GetShop( inShopType ) );
            }
        }

        public void RefreshProducts(List<ShopProduct> inDatas)
        {
            // True only on the crystal page, on Android or the Windows editor, with the Android
            // IAP type set to Mol or GD. It adds the extra point icon slot.
            bool moloOrGD = (((Application.platform == RuntimePlatform.Android)
                    || (Application.platform == RuntimePlatform.WindowsEditor))
                    && ((IapSetting.Instance.AndoridIapType == EAndroidIapType.Mol)
                    || (IapSetting.Instance.AndoridIapType == EAndroidIapType.GD))
                    && (Page == EShopType.Crystal));

          
            // With no products and no extra icon, the page is cleared and the method stops. With
            // the extra icon active, an empty list goes on so that the point icon is still laid
            // out.
            if (inDatas == null || inDatas.Count == 0)
            {
                // do not let the no goods on other shop type
                // mark forcus on crystal shop only.
                if (false == moloOrGD)
                {
                    // clear
                    Datas = null;
                    Icons = Container.GetComponentsInChildren( IconPrefab, 0);
                    return;
                }
            }

            // Filters a new list, so RemoveAll does not change the caller's list.
            Datas = new List<ShopProduct>(inDatas);
            // remove not exist, disabled or not in time
            Datas.RemoveAll(x => (!x.Enable)
                                || x.StartTime > DateTimeHelper.DateTimeNow
                                || x.EndTime < DateTimeHelper.DateTimeNow
                                || (x.Goods.Count <= 0 && x.ShopType != EShopType.Crystal)
                                || !x.IapShow()
                                || x.IapProductType == EIapProductType.Coupon);
            
            // Example: 3 products survive the filter and moloOrGD is true, so 4 icons are
            // requested; the last one is left for the point icon.
            Icons = Container.GetComponentsInChildren( IconPrefab,
                (Datas == null) ? 0 : (Datas.Count + (moloOrGD ? 1 : 0)));

            for (int i = 0; i < Datas.Count; i++)
            {
                ShopProductIcon itemIcon = Icons[i];
                ShopProduct itemData = Datas[i];

                itemIcon.Refresh(itemData);

                // Names icons by the prefab name and index, for example Icon_0, Icon_1 when the
                // prefab is named Icon.
                itemIcon.name = _prefabName + "_" + i;
            }

            // add product of MOL/Gamedash
            // refresh
            if(moloOrGD && Icons.Count > 0)
            {
                // The extra slot is always the last icon, after every product icon.
                var icon = Icons[Icons.Count - 1];
                icon.RefreshMolIcon();
                switch (IapSetting.Instance.AndoridIapType)
                {
                    case EAndroidIapType.Mol:
                        icon.name = "MOLPoints";
                        break;
                    case EAndroidIapType.GD:
                        icon.name = "GDPoints";
                        break;
                }
            }
        }

        public void RefreshCrystalPage()
        {
            UIHelper.SetActive(this.ImageIapLoading, true);
            // Throttle example: with LastRefreshTime 10 and RefreshMenuTime 5, a call at 12 skips
            // initialization and reuses the current products, while a call at 15 or later
            // initializes again.
            if(Time.realtimeSinceStartup >= LastRefreshTime + RefreshMenuTime)
            {
                LastRefreshTime = Time.realtimeSinceStartup;
                // Clears the product icons while initialization runs; in point-icon mode the extra
                // icon stays.
                RefreshProducts(new List<ShopProduct>());
                FrameworkManager.GetFramework<IapManager>().Intialize(delegate(bool bResult)
                {
                    RefreshShopProductUI(bResult);
                });
            }
            else
            {
                // Goes through the success path without initializing again, refreshing from the
                // manager's existing IapProducts.
                RefreshShopProductUI(true);
            }
            
        }

        /// <summary>
        /// Bypasses the throttle and restarts its timer. Unlike RefreshCrystalPage, it does not
        /// show the loading image or clear icons first.
        /// </summary>
        public void ForceRefreshIapMenu()
        {
            LastRefreshTime = Time.realtimeSinceStartup;
            FrameworkManager.GetFramework<IapManager>().Intialize(delegate (bool bResult)
            {
                RefreshShopProductUI(bResult);
            });
        }

        private void RefreshShopProductUI(bool bResult)
        {
            // The not-ready text shows only when initialization failed, and a failure lays out an
            // empty product list.
            UIHelper.SetActive(this.TextIapNotReady, !bResult);
            if (bResult)
            {
                RefreshProducts(FrameworkManager.GetFramework<IapManager>().IapProducts);
            }
            else
            {
                RefreshProducts(new List<ShopProduct>());
            }

            // Hides the loading image after the icons are rebuilt.
            UIHelper.SetActive(this.ImageIapLoading, false);
            
        }
        #endregion
    }
}
