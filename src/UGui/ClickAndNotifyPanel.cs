/*
 * Panel that runs a caller-supplied action on click. When Show asks for auto-close (its default),
 * the panel clears the action and closes itself afterwards.
 */
namespace UGui
{
    using UnityEngine;

    public class ClickAndNotifyPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ClickAndNotifyPanel";

        bool IsAutoClose = false;

        System.Action Callback;

        void OnDestroy()
        {
            Callback = null;
        }
        public void Show(System.Action inCallback, bool bAutoClose = true)
        {
            Callback = inCallback;
            IsAutoClose = bAutoClose;
        }

        /// <summary>
        /// The callback runs before closing. With auto-close off, the same callback fires again on
        /// every click.
        /// </summary>
        public void OnClicked()
        {
            if (Callback != null)
            {
                Callback();
            }
            if (IsAutoClose)
            {
                Callback = null;
                this.ClosePanel();
            }
        }

        public override void OnBackButtonClicked()
        {
        }
    }
}
