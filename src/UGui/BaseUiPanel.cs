using System;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Base of every screen opened through CanvasControl.ShowPanel. CanvasControl calls
    /// BeforeOpen, AfterOpen and AfterOtherPanelShow; a panel ends itself with ClosePanel.
    /// </summary>
    public class BaseUiPanel : MonoBehaviour
    {
        /// <summary>
        /// Runs on each ShowPanel of this panel, before it is activated and sorted to the top.
        /// </summary>
        public virtual void BeforeOpen()
        {
        }

        /// <summary>
        /// Runs on each ShowPanel of this panel, after it is active and sorted to the top.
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
        /// The device back key closes the panel unless a panel overrides this.
        /// </summary>
        public virtual void OnBackButtonClicked()
        {
            ClosePanel();
        }

        /// <summary>
        /// Hides and destroys the panel, re-sorts the panels left open, then runs the callback.
        /// The next ShowPanel of this type makes a new one from its prefab.
        /// </summary>
        public virtual void ClosePanel(Action inCallback = null)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            CanvasControl.Instance.ResortingPanel();

            if (inCallback != null)
            {
                inCallback();
            }
        }
    }
}
