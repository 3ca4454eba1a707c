/*
 * Modal text editor. Refresh stores a callback and a default text and fills the display text and
 * the input field. OK or Cancel then closes the panel and reports the outcome through the
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UGui;

namespace ZalviMex
{
    public class EditorAnnouncePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EditorAnnouncePanel";

        public InputField ItsInputField;
        public Text AnnounceText;

        public Button OkButton;
        public Button CancelButton;

        private Action<bool, string> mCallback;
        private string mDefaultMsg;

        /// <summary>
        /// Call this before either button can be clicked. With a null callback, both buttons only
        /// close the panel.
        /// </summary>
        public void Refresh(string inMessage, Action<bool, string> inCallback = null)
        {
            mCallback = inCallback;
            mDefaultMsg = inMessage;

            UIHelper.SetText(AnnounceText, inMessage);

            if (ItsInputField != null)
            {
                ItsInputField.text = inMessage;
            }
        }

        public void OnButtonOkClicked()
        {
            ClosePanel();

            // The value passed back is AnnounceText's text when that field is assigned, otherwise
            // the message given to Refresh.
            var value = AnnounceText != null ? AnnounceText.text : mDefaultMsg;

            if (mCallback != null)
            {
                mCallback(true, value);
            }
        }

        public void OnButtonCancelClicked()
        {
            ClosePanel();

            if (mCallback != null)
            {
                // Cancel always reports false with an empty string, so callers should check the
                // flag before using the text.
                mCallback(false, string.Empty);
            }
        }
    }
}
