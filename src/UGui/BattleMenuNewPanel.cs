using System;
using Obrivel;
using UnityEngine;
using ZalviMex;

namespace UGui
{
    /// <summary>
    /// The quest menu opened from the home screen, on the main-story page, with the open-map
    /// music while it shows.
    /// </summary>
    public class BattleMenuNewPanel : BaseZalviMexPanel
    {
        public const string Name = "UGuiPrefabs/BattleMenuNewPanel";

        /// <summary>
        /// The main-story page with its stage map.
        /// </summary>
        public MainBattlePage MBPage;

        /// <summary>
        /// The character marker that the stage map moves onto the focused stage.
        /// </summary>
        public MeshRenderer VelnefenRenderer;

        /// <summary>
        /// Set when a stage of the map has started its event.
        /// </summary>
        public bool IsExecEvent;

        /// <summary>
        /// Runs each time the panel has been sorted, so parts drawn above it can sort again.
        /// </summary>
        public Action OnAfterResorted;

        /// <summary>
        /// The sorting order of the panel's canvas.
        /// </summary>
        public int GetSortOrder()
        {
            return GetPanelCanvas().sortingOrder;
        }

        /// <summary>
        /// Shows the main-story page.
        /// </summary>
        public void Refresh()
        {
            OnPageShow(0);
        }

        /// <summary>
        /// Shows the main-story page on its latest chapter, its pictures loaded again.
        /// </summary>
        protected override void OnPageShow(int inPageIndex)
        {
            if (!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicOpenMap))
            {
                Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicOpenMap, false, true, 2.0f);
            }

            if (MBPage != null)
            {
                MBPage.ResetMainBattleUI();
                MBPage.gameObject.SetActive(true);
                MBPage.Refresh();
            }
        }

        protected override void ParticleRendererResort()
        {
            base.ParticleRendererResort();
            if (OnAfterResorted != null)
            {
                OnAfterResorted();
            }
        }

        /// <summary>
        /// Closing goes back to the default music.
        /// </summary>
        protected override void OnPanelClose()
        {
            Singleton<AudioSingleton>.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2.0f);
            ClosePanel();
        }
    }
}
