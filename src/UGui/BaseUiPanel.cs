using System;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Base of every screen opened through CanvasControl.ShowPanel. CanvasControl calls
    /// BeforeOpen, AfterOpen, AfterOtherPanelShow, OnTop and the sorting hooks; a panel ends
    /// itself with ClosePanel, which calls BeforeClose and AfterClose.
    /// </summary>
    public class BaseUiPanel : MonoBehaviour
    {
        /// <summary>
        /// The canvas the panel draws on; CanvasControl gives it the panel's sorting order. The
        /// panel's own Canvas when the prefab leaves it unset.
        /// </summary>
        public Canvas PanelCanvas;

        /// <summary>
        /// The panel's open and close animation, if it has one.
        /// </summary>
        public Animator PanelAnimator;

        /// <summary>
        /// A mask over the panel that a panel shows to block input while an effect plays.
        /// </summary>
        public GameObject FrontMask;

        /// <summary>
        /// Makes sure the panel has a canvas to sort; CanvasControl calls it before sorting.
        /// </summary>
        public Canvas GetPanelCanvas()
        {
            if (PanelCanvas == null)
            {
                PanelCanvas = GetComponent<Canvas>();
                if (PanelCanvas == null)
                {
                    PanelCanvas = gameObject.AddComponent<Canvas>();
                }
            }
            return PanelCanvas;
        }

        /// <summary>
        /// Runs on each ShowPanel of this panel, before it is activated and sorted to the top.
        /// </summary>
        public virtual void BeforeOpen()
        {
        }

        /// <summary>
        /// Runs on each ShowPanel of this panel, after it is active and sorted to the top; with a
        /// PanelAnimator, once its open animation has played.
        /// </summary>
        public virtual void AfterOpen()
        {
        }

        /// <summary>
        /// Runs on every open panel when another panel has been shown above it.
        /// </summary>
        public virtual void AfterOtherPanelShow()
        {
        }

        /// <summary>
        /// Runs when the panel becomes the top panel: inIsFirstTime on its opening, otherwise
        /// when the panel above it has closed.
        /// </summary>
        public virtual void OnTop(bool inIsFirstTime)
        {
        }

        /// <summary>
        /// Takes the sorting orders after inLastOrder: the panel canvas gets the next one.
        /// Returns the last order used, after which the next panel is sorted.
        /// </summary>
        public virtual int AddSortOrder(int inLastOrder)
        {
            GetPanelCanvas().overrideSorting = true;
            PanelCanvas.sortingOrder = ++inLastOrder;
            return inLastOrder;
        }

        /// <summary>
        /// After AddSortOrder: puts the panel's particle effects just above its canvas. Panels
        /// that sort their effects in AddSortOrder override this with nothing.
        /// </summary>
        protected virtual void ParticleRendererResort()
        {
            CanvasControl.ParticleRendererResort(gameObject, PanelCanvas);
        }

        /// <summary>
        /// Sorts the panel after inLastOrder (AddSortOrder, then ParticleRendererResort, then
        /// AfterResorted) and returns the last order used. CanvasControl.ResortingPanel calls it on
        /// each open panel.
        /// </summary>
        public int Resort(int inLastOrder)
        {
            int lastOrder = AddSortOrder(inLastOrder);
            ParticleRendererResort();
            AfterResorted();
            return lastOrder;
        }

        /// <summary>The sorting layer of the panel's canvas.</summary>
        public string GetSortName()
        {
            return GetPanelCanvas().sortingLayerName;
        }

        /// <summary>The sorting order of the panel's canvas.</summary>
        public int GetSortOrder()
        {
            return GetPanelCanvas().sortingOrder;
        }

        /// <summary>
        /// Runs each time the panel has been sorted, when its canvas and effects have their new
        /// orders (for things placed relative to them).
        /// </summary>
        protected virtual void AfterResorted()
        {
        }

        /// <summary>
        /// Runs on ClosePanel before the panel is hidden.
        /// </summary>
        public virtual void BeforeClose()
        {
        }

        /// <summary>
        /// Runs on ClosePanel after the panel is hidden and the open panels are re-sorted,
        /// before the close callback.
        /// </summary>
        public virtual void AfterClose()
        {
        }

        /// <summary>
        /// The device back key closes the panel unless a panel overrides this.
        /// </summary>
        public virtual void OnBackButtonClicked()
        {
            ClosePanel();
        }

        /// <summary>
        /// Hides and destroys the panel, re-sorts the panels left open, runs AfterClose and the
        /// callback, then tells the panel now on top. The next ShowPanel of this type makes a
        /// new one from its prefab.
        /// </summary>
        public virtual void ClosePanel(Action inCallback = null)
        {
            BeforeClose();
            gameObject.SetActive(false);
            Destroy(gameObject);
            CanvasControl.Instance.ResortingPanel();
            AfterClose();

            if (inCallback != null)
            {
                inCallback();
            }

            BaseUiPanel top = CanvasControl.Instance.GetTopPanel();
            if (top != null)
            {
                top.OnTop(false);
            }
        }
    }
}
