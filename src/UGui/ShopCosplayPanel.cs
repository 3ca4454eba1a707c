/*
 * Previews a character outfit from the shop and lets the player buy it or put it on. Refresh looks
 * up the outfit and fills IconList, whose focus changes call OnFocusNotify. That handler sets the
 * current icon, shop product and outfit, switches the buy and wear controls, fills the price
 * through CostUI, and loads the character's Spine skeleton, which then cycles through a list of
 * animations. Buying calls the shop, keeps the reward and sends the wear request; a successful
 * wear request closes the panel. AfterClose shows any reward and tells the caller whether a
 * purchase happened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;

namespace UGui
{
    public class ShopCosplayPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ShopCosplayPanel";

        #region Inspector Field
        [Header("PlayerHave")]
        public GameObject PriceRoot;
        public GameObject PlayerHaveRoot;
        public Text TextPlayerHave;
        public Text TextPrice;
        public TextColor TextColorPrice;
        public EnumIcon IconPlayerHave;
        public EnumIcon IconPrice;
        public CostUI ShopCost;
        [Header("Button")]
        public Button ButtonBuy;
        public Button ButtonCancel;
        public Button ButtonWear;
        public ShopPresentUI PresentUi;
        public EnumText EnumTextBuy;
        public EnumText EnumTextWear;
        [Header("Cosplay")]
        public Text TitleText;
        public CosplayAbilityUI AbilityUI;
        public CosplayShopIconList IconList;
        [Header("Spine")]
        public SkeletonAnimation SkeleAnim;
        public MeshRenderer SkeleMesh;
        public Button InteractiveButton;
        #endregion
        /// <summary>
        /// Called once by AfterClose and then cleared. Its argument is true only when a purchase
        /// reward was recorded.
        /// </summary>
        private Action<bool> _closeCallback;
        #region Property
        public ShopProduct ShopData { get; protected set; }
        public unitCosplay CosplayData { get; protected set; }
        public CosplayShopIcon RequestIcon { get; protected set; }
        public RewardData Reward { get; protected set; }
        #endregion

        #region Skeletion Animation

        /// <summary>
        /// CharacterAutoPaly walks this list front to back and wraps around; repeated entries such
        /// as Run play again in turn.
        /// </summary>
        public static readonly E_Anim[] CosplayAnimList =
        {
            E_Anim.Walk,
            E_Anim.Win,
            E_Anim.Idle,
            E_Anim.Atk,
            E_Anim.Run,
            E_Anim.Run,
            E_Anim.Atk2,
            E_Anim.Walk,
            E_Anim.Daze1,
            E_Anim.Daze2,
            E_Anim.Dig,
            E_Anim.Buff
        };
        /// <summary>
        /// Static, so the position in the cycle is shared by every instance of this panel. It is
        /// set to -1 before each new skeleton so the cycle starts at index 0.
        /// </summary>
        public static int loopIdx;
        #endregion
        private void Awake()
        {
            if (IconList != null)
            {
                // Focus changes in the list drive all detail updates through OnFocusNotify.
                IconList.OnFocusNotify = OnFocusNotify;
            }
        }

        public override int AddSortOrder(int inLastOrder)
        {
            // The canvas takes the next order and the Spine mesh the one after it on the same
            // layer, so the character draws above the panel. E.g. 10 gives canvas 11, mesh 12, two
            // reserved slots and a return of 15; without a mesh the return is 14.
            PanelCanvas.sortingOrder = ++inLastOrder;

            if (null != SkeleMesh)
            {
                SkeleMesh.sortingLayerID = PanelCanvas.sortingLayerID;
                SkeleMesh.sortingOrder = ++inLastOrder;
            }

            ++inLastOrder;
            ++inLastOrder;

            return ++inLastOrder;
        }

        public override void BeforeOpen()
        {
            // The result is ignored here; the request is only sent.
            ManagerConnect.Info.RequestCrystalInfo((ret, callback) => {});
        }

        /// <summary>
        /// An id that resolves to no outfit leaves IconList hidden and unfilled.
        /// </summary>
        public void Refresh(int inCosplayId, Action<bool> inCloseCallback)
        {
            if (inCosplayId != 0)
            {
                Obrivel.GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.Cosplay.ToString(), eCosplayAction.ShopPreview.ToString(), inCosplayId.ToString(), 0);
            }
            // Id 0 skips analytics but is still looked up; a null result hides the list.
            CosplayData = ManagerData.GameData.GetCosplayById(inCosplayId);
            _closeCallback = inCloseCallback;
            // Cleared so a reward from an earlier use of the panel is not shown or reported on
            // this close.
            Reward = null;
            UIHelper.SetActive(IconList, null != CosplayData);
            if (null != IconList && null != CosplayData)
            {
                IconList.SetFocusTemp(inCosplayId);
                IconList.Refresh(CosplayData.CharacterId);
            }

            // The lock check comes after setup, so a locked shop still closes through the normal
            // path, and AfterClose reports false.
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.ShopCosplay))
            {
                DoClosePanel();
                return;
            }
        }

        public void OnButtonBuyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // ShopData comes from the last focused icon. On failure nothing changes and the panel
            // stays open.
            ManagerConnect.Shop.RequestShopBuy(ShopData, (ret, result) =>
            {
                if (ret)
                {
                    Reward = result.reward;
                    // Buying also wears the outfit. That request closes the panel, and AfterClose
                    // then shows the stored reward.
                    SendWearSkinRequestToServer();
                }
            });
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            DoClosePanel();
        }

        public void DoClosePanel()
        {
            this.ClosePanel();
        }

        public void OnButtonWearingClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // 如果已經收到，按下確認事實上就是穿
            SendWearSkinRequestToServer();
        }

        private void SendWearSkinRequestToServer()
        {
            // Uses RequestIcon, which only OnFocusNotify sets, so a focus must have happened
            // first.
            var data = new RequestMakeUpData
            {
                character_id = RequestIcon.CharacterId,
                cosplay_id = RequestIcon.CosplayId
            };
            ManagerConnect.Cosplay.RequestChangeSkin(data, ret =>
            {
                if (false == ret)
                {
                    return;
                }

                // The local save is updated only after the server accepts, and only when an outfit
                // is known.
                if (CosplayData != null)
                {
                    var wearDressData = new RequestMakeUpData
                    {
                        character_id = RequestIcon.CharacterId,
                        cosplay_id = RequestIcon.CosplayId
                    };

                    ManagerSave.Player.CharacterChangeSkin(wearDressData);
                }
                ClosePanel();
            }, true);
        }

        public override void AfterClose()
        {
            if (null != Reward)
            {
                // Shown only when a purchase stored a reward.
                var reward = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                reward.Refresh(Reward);
            }
            _closeCallback?.Invoke(null != Reward);
            _closeCallback = null;
        }

        public void OnFocusNotify(CosplayShopIcon inIcon)
        {
            // Replaces the outfit from Refresh with the focused icon's outfit; RefreshPresent
            // below reads its shop id.
            CosplayData = inIcon.CosplayData;
            RequestIcon = inIcon;
            // Cosplay id 0 is the default skin: the title uses a localized label and the ability
            // panel is hidden.
            UIHelper.SetText(TitleText, 0 == inIcon.CosplayId ? LocalizeManager.Instance.GetMessage("CosplayUI_DefaultSkin") : inIcon.CosplayData.Name);
            if (null != AbilityUI)
            {
                AbilityUI.Refresh(inIcon.CosplayData.Ability);
            }
            UIHelper.SetActive(AbilityUI, 0 != inIcon.CosplayId);

            if (null != IconList)
            {
                IconList.RefreshStatus();
            }

            RefreshPresent();

            ShopData = inIcon.ShopInfo;
            var canBuy = inIcon.CouldShop;
            var own = inIcon.HaveCharacter;
            var owned = inIcon.PlayerHaveSkin;
            // Without the character nothing can be bought or worn, and both labels use state 3.
            if (false == own)
            {
                UIHelper.SetInteractable(ButtonBuy, false);
                UIHelper.SetInteractable(ButtonWear, false);
                UIHelper.SetEnum(EnumTextBuy, 3);
                UIHelper.SetEnum(EnumTextWear, 3);
            }
            else if (owned)
            {
                // An owned outfit can be worn unless it is already worn; label 0 means worn and 1
                // means wearable.
                var wear = inIcon.CosplayId == ManagerSave.Player.FindCharacter(inIcon.CharacterId).CosplayId;
                UIHelper.SetInteractable(ButtonWear, !wear);
                UIHelper.SetEnum(EnumTextWear, (wear ? 0 : 1));
            }
            else if (canBuy)
            {
                // CostUI decides between ticket and currency and works out the balance; the panel
                // copies its results into its own price and balance texts.
                ShopCost.Refresh(new CostParam
                {
                    OriginCostKind = ShopData.CostKind,
                    OriginPrice = (int)ShopData.OriginPrice,
                    Price = (int)ShopData.Price,
                    TicketId = ShopData.TicketId,
                    OriginTicketCount = ShopData.OriginTicketCount,
                    TicketCount = ShopData.TicketCount
                });
                UIHelper.SetEnum(EnumTextBuy, 1);
                UIHelper.SetInteractable(ButtonBuy, ShopCost.IsEnough);

                UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ShopCost.PlayerHaveCount));
                UIHelper.SetText(TextPrice, string.Format("{0:N0}", ShopCost.CostCount));
                UIHelper.SetForceColor(TextColorPrice, !ShopCost.IsEnough);
                // Ticket prices use the ticket's icon for both images; otherwise both images show
                // the currency icon by enum.
                if (ShopCost.UseTicket)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync(ShopCost.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPlayerHave.MyImage);
                    ManagerBundle.GameBundle.GetSpriteAsync(ShopCost.TicketUi.Data.IconId, E_BundleKind.Icon_Tickets, IconPrice.MyImage);
                }
                else
                {
                    UIHelper.SetEnum(IconPlayerHave, (int)ShopCost.Param.OriginCostKind);
                    UIHelper.SetEnum(IconPrice, (int)ShopCost.Param.OriginCostKind);
                }
            }
            else
            {
                // The outfit is listed but not buyable, so the label is 0 and the button is
                // disabled.
                UIHelper.SetEnum(EnumTextBuy, 0);
                UIHelper.SetInteractable(ButtonBuy, false);
            }

            // Balance and price show only in the buyable case; the buy and wear buttons exclude
            // each other by ownership.
            UIHelper.SetActive(PlayerHaveRoot, own && !owned && canBuy);
            UIHelper.SetActive(PriceRoot, own && !owned && canBuy);
            UIHelper.SetActive(ButtonBuy, !owned);
            UIHelper.SetActive(ButtonWear, owned);
            UIHelper.SetActive(EnumTextBuy, !owned);

            // Set SkeletonAnimation
            UIHelper.SetActive(SkeleAnim, false);
            // The skeleton was hidden just above, so any early return leaves no stale character on
            // screen.
            if (null == SkeleAnim)
            {
                Debug.LogWarning("ShopCosplayPanel Skeleton Animation not found.");
                return;
            }

            var trans = SkeleAnim.transform;
            // AlbumScaleSize is a percentage; e.g. 80 scales the skeleton to 0.8.
            var size = inIcon.CharacterData.AlbumScaleSize / 100f;
            trans.localScale = Vector3.one * size;

            // Release
            if (null != SkeleAnim.skeletonDataAsset)
            {
                // Clears the previous skeleton before another is loaded.
                SkeleAnim.Clear();
            }

            var artSources = unitCharacterHelper.CosplayArtSource(inIcon.Character);

            var data = artSources.Module.SData;
            // Without skeleton data, the animation stays hidden and the tap button is disabled.
            if (null == data)
            {
                UIHelper.SetInteractable(InteractiveButton, false);
                return;
            }

            UIHelper.SetActive(SkeleAnim, true);
            UIHelper.SetInteractable(InteractiveButton, true);
            SkeleAnim.Init(artSources.Module.SData, artSources.Module.SkinName, "Idle");
            // Set to -1 so the first advance lands on index 0, Walk.
            loopIdx = -1;
            CharacterAutoPaly();
        }

        public void OnCharClick()
        {
            if (null == SkeleAnim) return;
            // A tap moves straight to the next animation in the cycle.
            CharacterAutoPaly();
        }

        private void CharacterAutoPaly()
        {
            if (null == SkeleAnim) return;
            // Skips to the next entry when the skeleton has no such animation; if none of the
            // entries exists nothing is played.
            for (int i = 0; i < CosplayAnimList.Length; i++)
            {
                loopIdx = (loopIdx + 1) % CosplayAnimList.Length;
                var anim = ManagerInfo.Animation(CosplayAnimList[loopIdx]);
                if (SkeleAnim.IsAnimationExist(anim))
                {
                    // Passes itself as the completion callback, so each finished animation starts
                    // the next.
                    SkeleAnim.PlayAnim(anim, 1, CharacterAutoPaly);
                    return;
                }
            }
        }

        #region Present

        private void RefreshPresent()
        {
            if (PresentUi == null)
            {
                return;
            }

            // Needs CosplayData to be set, because the product is found by its ShopId.
            var prod = ManagerData.GameData.GetShopProduct(CosplayData.ShopId);
            PresentUi.Refresh(prod);
        }

        #endregion
    }
}
