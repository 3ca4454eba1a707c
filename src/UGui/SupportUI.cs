/*
 * Animates a support-item popup in battle. The panel slides in, a trail effect appears, and the
 * item icon flies to the item controller's support slot. On arrival, the item is handed to that
 * controller and the panel hides itself. Every duration is divided by the current battle speed, so
 * all timings scale together.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UGui;

using Util;

namespace UGui
{
    public class SupportUI : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SupportUI";

        public Image Background;
        public Text SupportName;
        public Text HintText;
        public Text SupportText;
        public Image SuportIcon;
        public Image MailImage;
        public Image SupportBgImage;
        public EnumIcon SupportBg;

        public Image ItemIcon;
        public GameObject TrailObject;

        public CanvasGroup MyCg;

        public float StayDuration = 3f;
        public float ItemStayDuration = 0.5f;

        public float ItemFadeDuration = 1f;

        public float MoveDuration = 0.7f;
        public float UiFadeDuration = 0.3f;

        /// <summary>
        /// Awake caches the start positions of the panel and the item icon. Each Refresh restores
        /// them, so the relative slide and the icon flight start from the same place every time.
        /// </summary>
        private Transform MyTransform;

        private Vector3 OrigiTweenPos;
        private Vector3 OrigiItemPos;




        void Awake()
        {
            MyTransform = this.transform;
            OrigiTweenPos = MyTransform.localPosition;
            OrigiItemPos = ItemIcon.transform.localPosition;
        }


        public void Refresh(ZalviMex.SupportItem inItem)
        {
            baseItem item = ManagerData.GameData.GetItem(inItem.item_id);
            baseCharacter character = ManagerData.GameData.GetCharacter(inItem.character_id);

            // If either the item or the character is disabled, the panel closes without animating.
            if (!(item.Enable && character.Enable))
            {
                CanvasControl.Instance.HidePanel<SupportUI>();
                return;
            }

            // Without this reset, the relative -900 move in MoveTween would add up over repeated
            // refreshes.
            MyTransform.localPosition = OrigiTweenPos;

            MoveTween();
            DoFade(true, 0f);

            //道具回到正常位置
            ItemIcon.transform.localPosition = OrigiItemPos;
            ItemIcon.DOFade(1f, 0f);

            UIHelper.SetText(SupportName, inItem.player_name);
            // Random.Range with int bounds excludes the upper bound, so the background picks
            // variant 1 to 5.
            UIHelper.SetEnum(SupportBg, Random.Range(1, 6));

            // The trail is briefly activated so its sorting layer can be set, then hidden again
            // until the slide ends.
            UIHelper.SetActive(TrailObject, true);

            Obrivel.VFXSortHelper vfx = TrailObject.GetComponent<Obrivel.VFXSortHelper>();

            if(vfx == null)
            {
                vfx = TrailObject.AddComponent<Obrivel.VFXSortHelper>();
            }

            vfx.UpdateSortingLayer(GetSortName(), GetSortOrder(), this.gameObject.layer);
            UIHelper.SetActive(TrailObject, false);


            // The trail appears when the slide finishes. For example, at speed 2 it shows after
            // 0.7/2 = 0.35s. Invoke looks the method up by its string name, so renaming ShowTrail
            // silently breaks this.
            Invoke("ShowTrail", (MoveDuration / ZalviMex.BattleHelper.GetNowSpeed));

            ManagerBundle.GameBundle.GetSpriteAsync(item.IconID, E_BundleKind.Icon_Items, ItemIcon);

            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, SuportIcon);

            ZalviMex.UIItemController itemController = GameObject.FindObjectOfType<ZalviMex.UIItemController>();

            if(itemController != null)
            {

                itemController.ActiveSupportItem(true);
                itemController.ShowSupportItem(false);
                itemController.ShowRemoveSupportButton(false);

                Transform t = itemController.GetSupportIconTransform();

                if (t != null) {

                // The icon waits for the slide plus the item stay, then flies to the slot. At
                // speed 2 it starts after (0.7+0.5)/2 = 0.6s and takes 1/2 = 0.5s.
                ItemIcon.transform.DOMove(t.position, ItemFadeDuration / ZalviMex.BattleHelper.GetNowSpeed, false).SetDelay((MoveDuration + ItemStayDuration) / ZalviMex.BattleHelper.GetNowSpeed).SetEase(Ease.InBack).OnComplete(() =>
                {
                    DoFade(false, UiFadeDuration / ZalviMex.BattleHelper.GetNowSpeed);

                    // The controller only receives the item after the flight completes. Without a
                    // controller or slot transform, nothing hands the item over or hides the
                    // panel.
                    itemController.SetSupportItem(inItem.item_id, inItem.count);
                    itemController.ShowSupportItem(true);

                    UIHelper.SetActive(TrailObject, false);

                    // The panel is hidden after the fade-out duration, so the fade can finish
                    // first.
                    Invoke("LateHideUI", (UiFadeDuration / ZalviMex.BattleHelper.GetNowSpeed));
                    }
                );
                }
            }
        }


        public void RefreshPvpDescription(int count, int total)
        {
            UIHelper.SetText(SupportName, string.Format(LocalizeManager.Instance.GetMessage("SupportUI_PvpCount"), count, total));
            UIHelper.SetText(HintText, LocalizeManager.Instance.GetMessage("SupportUI_PvpDesc"));
        }

        void ShowTrail()
        {
            UIHelper.SetActive(TrailObject, true);
        }


        void LateHideUI()
        {
            CanvasControl.Instance.HidePanel<SupportUI>();
        }


        void MoveTween()
        {
            // Because SetRelative is set, this moves 900 units left from wherever the panel
            // currently is.
            MyTransform.DOLocalMoveX(-900f, MoveDuration / ZalviMex.BattleHelper.GetNowSpeed, false).SetEase(Ease.OutCubic).SetRelative(true);
        }


        /// <summary>
        /// Does nothing when there is no CanvasGroup. Refresh calls it with a duration of 0 to make
        /// the panel visible at once.
        /// </summary>
        void DoFade(bool bShow, float inDuration)
        {
            if(MyCg == null)
            {
                return;
            }

            if (bShow)
            {
                MyCg.FadeIn(inDuration, 0f);
            }

            else
            {
                MyCg.FadeOut(inDuration, 0f);
            }

        }


        protected override void ParticleRendererResort()
        {
            //由外部設定
        }


        public override void OnBackButtonClicked()
        {
            // ignore
        }
    }

}
