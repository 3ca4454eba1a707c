/*
 * Shows the item that a skill tree's mix produces, with its icon, stars, name and attribute, the
 * skill tree's point cost and the player's current creative points, then closes itself after a
 * given delay. Refresh looks up the skill tree, its mix and the mix's item, fills the widgets and
 * starts a coroutine. That coroutine restarts the tween, waits and closes the panel. AddSortOrder
 * layers an inner canvas and the particle effect above the panel canvas. BeforeOpen stops and
 * hides that effect, and AfterOpen shows and plays it.
 */
using DG.Tweening;
using ZalviMex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class MixItemResultPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/MixItemResultPanel";

        public Image MixItemIconImage;
        public StarUI StarUi;
        public Text MixItemNameText;
        public EnumIcon MixItemAttrIcon;
        public Text CostPointNumberText;
        public Text NowPointNumberText;
        public DOTweenAnimation tweencontrol;
        public Canvas MainPanelCanvas;
        public ParticleSystem VFX;

        private float delaytime = 0.1f;

        protected override void ParticleRendererResort()
        {

        }

        /// <summary>
        /// Claims two sorting orders: the panel canvas takes inLastOrder + 1, and the inner canvas
        /// and particles take inLastOrder + 2. For example, 10 in gives 11 and 12, and 12 is
        /// returned for the next panel.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder; // make modal.
            inLastOrder++;
            MainPanelCanvas.gameObject.layer = PanelCanvas.gameObject.layer;
            MainPanelCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            MainPanelCanvas.sortingOrder = inLastOrder;
            CanvasControl.ParticleRendererResort(VFX.gameObject, MainPanelCanvas.gameObject.layer, MainPanelCanvas.sortingLayerName, MainPanelCanvas.sortingOrder);
            return inLastOrder;
        }

        public override void BeforeOpen()
        {
            UIHelper.SetActive(VFX, false);
            VFX.Stop();
        }

        public override void AfterOpen()
        {
            UIHelper.SetActive(VFX, true);
            VFX.Play();
        }

        public void Refresh(int skilltreeid, float fshowtimecount)
        {
            var skilltree = ManagerData.GameData.GetSkillTree(skilltreeid); 
            // When the skill tree or the mix has ID 0, the method returns before any widget is
            // set, so no close timer starts either.
            if (skilltree.ID== 0)
                return;

            var mix = ManagerData.GameData.GetMix(skilltree.MixId);
            if (mix.ID == 0)
                return;
            var item = ManagerData.GameData.GetItem(mix.ItemId);

            // show item icon
            ManagerBundle.GameBundle.GetSpriteAsync(item.IconID, E_BundleKind.Icon_Items, MixItemIconImage, true);
            StarUi.SetStar(item.Star);
            UIHelper.SetText(MixItemNameText, item.Name);
            UIHelper.SetEnum(MixItemAttrIcon, (int)item.Property);

            // show cost point and now point

            UIHelper.SetText(CostPointNumberText, skilltree.Cp.ToString());
            UIHelper.SetText(NowPointNumberText, ManagerSave.Player.PlayerCreative.ToString());

            // Replaces the 0.1 second default that the coroutine waits on. Each call starts its
            // own coroutine, so calling Refresh twice schedules two closes.
            delaytime = fshowtimecount;
            StartCoroutine(DelayClosePanel());
        }

        IEnumerator DelayClosePanel()
        {
            tweencontrol.DORestart(false);
            yield return new WaitForSeconds(delaytime);
            OnClosePanel();
        }

        #region NGUI Button Events

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel(null);
        }

        #endregion NGUI Button Events
    }
}
