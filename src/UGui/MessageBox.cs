using System;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Message panel with a title, a text and one confirm button.
    /// </summary>
    public class MessageBox : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MessageBox";

        public Text TextTitle;
        public Text TextMessage;

        private Action mCallback;

        /// <summary>
        /// Shows the message; inCallback runs when the player confirms it. Returns null when
        /// the panel cannot be shown.
        /// </summary>
        public static MessageBox ShowMessage(string inTitle, string inMessage, Action inCallback)
        {
            MessageBox box = CanvasControl.Instance.ShowPanel<MessageBox>(Name);
            if (box != null)
            {
                UIHelper.SetText(box.TextTitle, inTitle);
                UIHelper.SetText(box.TextMessage, inMessage);
                box.mCallback = inCallback;
            }
            return box;
        }

        /// <summary>
        /// Confirm button: closes the box, then runs the callback.
        /// </summary>
        public void OnButtonConfirmClicked()
        {
            Action callback = mCallback;
            mCallback = null;
            ClosePanel(callback);
        }
    }
}
