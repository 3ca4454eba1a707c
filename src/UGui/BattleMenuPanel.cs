/*
 * Battle menu panel with a single MainBattle page, built on BaseZalviMexPanel's page hooks.
 * Showing a page switches to the map music if needed and refreshes the main battle page. When
 * SetLastEvent has queued an event, it also jumps once to that event's stage page. Closing
 * restores the default music and runs the close callback once.
 */
using DG.Tweening;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleMenuPanel : BaseZalviMexPanel
    {
        public const string Name = "UGuiPrefabs/BattleMenuPanel";

        public enum eBattleMenuPage { MainBattle }

        public eBattleMenuPage CurrentPage { get; protected set; }
        public Action CloseCallback { get; set; }

        public MainBattlePage MBPage;

        private bool GotoEventStage = false;
        private baseEvent GotoEvent = null;

        public MeshRenderer VelnefenRenderer;
        public bool IsExecEvent;

        public Action OnAfterResorted;

        public override int AddSortOrder(int inLastOrder)
        {
            // The canvas takes the next order and the mesh renderer the one after it, on the same
            // layer, so the mesh draws above the canvas. With inLastOrder 10, the canvas gets 11,
            // the renderer gets 12, and 12 is returned.
            PanelCanvas.sortingOrder = ++inLastOrder;
            VelnefenRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            VelnefenRenderer.sortingOrder = ++inLastOrder;
            return inLastOrder;
        }

        public void Refresh()
        {
            OnPageShow(0);
        }

        protected override void OnPageShow(int inPageIndex)
        {
            // Skips restarting the music when the map track is already playing.
            if (!AudioSingleton.Instance.IsSameBgm(InfoSP.MusicOpenMap))
            {
                AudioSingleton.Instance.PlayBGM(InfoSP.MusicOpenMap, false, true, 2.0f);
            }

            CurrentPage = (eBattleMenuPage)inPageIndex;

            DeActiveAllPage();
            RefreshSelected();
            if (inPageIndex == (int)eBattleMenuPage.MainBattle)
            {
                // The queued event is consumed here, so later page shows do not jump again.
                if (GotoEventStage)
                {
                    CurrentPage = eBattleMenuPage.MainBattle;
                    MBPage.GoMainBattleStagePage(GotoEvent, eBattleDifficulty.Easy);
                    GotoEventStage = false;
                }
            }
        }

        private void DeActiveAllPage()
        {
            MBPage.gameObject.SetActive(false);
        }

        public void SetLastEvent(baseEvent inEvent)
        {
            GotoEventStage = true;
            GotoEvent = inEvent;
        }

        private void RefreshSelected()
        {
            switch (CurrentPage)
            {
                case eBattleMenuPage.MainBattle:
                    {
                        MBPage.ResetMainBattleUI();
                        MBPage.gameObject.SetActive(true);
                        MBPage.Refresh();
                    }
                    break;
            }
        }

        public void OnClosePanel()
        {
            OnPanelClose();
        }

        protected override void OnPanelClose()
        {
            AudioSingleton.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2.0f);
            ClosePanel();
            // CloseCallback is cleared after use and any queued event is dropped, so a reopened
            // panel starts without them.
            if (CloseCallback != null) CloseCallback();
            CloseCallback = null;
            GotoEventStage = false;
        }

        protected override void AfterResorted()
        {
            if (OnAfterResorted != null)
            {
                OnAfterResorted();
            }
        }
    }
}
