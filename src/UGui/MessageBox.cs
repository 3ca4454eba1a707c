using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Message panel with a title and a text: a message with one confirm button, a question
    /// with yes and no buttons (optionally showing what the player holds of a cost), or a prompt
    /// with an input field.
    /// </summary>
    public class MessageBox : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MessageBox";

        /// <summary>
        /// Standard titles; each is the localised message "MessageBox_Title_&lt;name&gt;".
        /// </summary>
        public enum E_MessageBoxTitle
        {
            Infomation,
            Notice,
            Question,
            Tips,
            Warning,
        }

        public Text TextTitle;
        public Text TextMessage;
        public Button ButtonConfirm;
        public Button ButtonCancel;
        public Text TextConfirm;
        public Text TextCancel;
        public InputField InputMessage;
        public Text TextPlaceholder;
        public PlayerHaveUI PlayerHave;

        private Action mCallback;
        private Action<bool> mConfirmCallback;
        private Action<string> mInputCallback;

        /// <summary>
        /// The localised text of a standard title.
        /// </summary>
        public static string TitleString(E_MessageBoxTitle inTitle)
        {
            return LocalizeManager.Instance.GetMessage("MessageBox_Title_" + inTitle);
        }

        /// <summary>
        /// Shows the message; inCallback runs when the player confirms it. Returns null when
        /// the panel cannot be shown.
        /// </summary>
        public static MessageBox ShowMessage(string inTitle, string inMessage, Action inCallback = null)
        {
            MessageBox box = Show(inTitle, inMessage, false, false, null);
            if (box != null)
            {
                box.mCallback = inCallback;
            }
            return box;
        }

        public static MessageBox ShowMessage(E_MessageBoxTitle inTitle, string inMessage, Action inCallback = null)
        {
            return ShowMessage(TitleString(inTitle), inMessage, inCallback);
        }

        /// <summary>
        /// Asks a yes/no question; inCallback gets true for yes. With inOwner, the box also shows
        /// how much the player holds of that cost.
        /// </summary>
        public static MessageBox ShowConfirmMessage(string inTitle, string inMessage, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwner = null)
        {
            MessageBox box = Show(inTitle, inMessage, true, false, inOwner);
            if (box != null)
            {
                box.mConfirmCallback = inCallback;
            }
            return box;
        }

        public static MessageBox ShowConfirmMessage(E_MessageBoxTitle inTitle, string inMessage, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwner = null)
        {
            return ShowConfirmMessage(TitleString(inTitle), inMessage, inCallback, inOwner);
        }

        /// <summary>
        /// Asks a question with the button texts inYes and inNo.
        /// </summary>
        public static MessageBox ShowConfirmMessage(E_MessageBoxTitle inTitle, string inMessage, string inYes, string inNo, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwner = null)
        {
            return ShowConfirmMessage(TitleString(inTitle), inMessage, inYes, inNo, inCallback, inOwner);
        }

        public static MessageBox ShowConfirmMessage(string inTitle, string inMessage, string inYes, string inNo, Action<bool> inCallback, PlayerHaveUI.OwnerKindParam inOwner = null)
        {
            MessageBox box = ShowConfirmMessage(inTitle, inMessage, inCallback, inOwner);
            if (box != null)
            {
                UIHelper.SetText(box.TextConfirm, inYes);
                UIHelper.SetText(box.TextCancel, inNo);
            }
            return box;
        }

        /// <summary>
        /// Asks for a text; inCallback gets what the player typed on confirm, or null on cancel.
        /// inPlaceholder is the hint shown in the empty input field.
        /// </summary>
        public static MessageBox ShowInputMessage(string inTitle, string inMessage, Action<string> inCallback, string inPlaceholder = null)
        {
            MessageBox box = Show(inTitle, inMessage, true, true, null);
            if (box != null)
            {
                box.InputMessage.SetText(string.Empty);
                UIHelper.SetText(box.TextPlaceholder, inPlaceholder ?? string.Empty);
                box.mInputCallback = inCallback;
            }
            return box;
        }

        private static MessageBox Show(string inTitle, string inMessage, bool inCancelable, bool inInput, PlayerHaveUI.OwnerKindParam inOwner)
        {
            MessageBox box = CanvasControl.Instance.ShowPanel<MessageBox>(Name);
            if (box == null)
            {
                return null;
            }

            box.mCallback = null;
            box.mConfirmCallback = null;
            box.mInputCallback = null;
            UIHelper.SetText(box.TextTitle, inTitle);
            UIHelper.SetText(box.TextMessage, inMessage);
            UIHelper.SetText(box.TextConfirm, LocalizeManager.Instance.GetMessage("Button_Confirm"));
            UIHelper.SetText(box.TextCancel, LocalizeManager.Instance.GetMessage("Button_Cancel"));
            box.ButtonCancel.SetActive(inCancelable);
            box.InputMessage.SetActive(inInput);
            box.PlayerHave.SetActive(inOwner != null);
            if (inOwner != null && box.PlayerHave != null)
            {
                box.PlayerHave.Refresh(inOwner);
            }
            return box;
        }

        /// <summary>
        /// Confirm (yes) button: closes the box, then runs the callback.
        /// </summary>
        public void OnButtonConfirmClicked()
        {
            Close(true);
        }

        /// <summary>
        /// Cancel (no) button.
        /// </summary>
        public void OnButtonCancelClicked()
        {
            Close(false);
        }

        /// <summary>
        /// The back key answers no where the box can be cancelled, and confirms a plain message.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            Close(!ButtonCancel.GetActive());
        }

        private void Close(bool inConfirmed)
        {
            Action callback = mCallback;
            Action<bool> confirmCallback = mConfirmCallback;
            Action<string> inputCallback = mInputCallback;
            string input = InputMessage != null ? InputMessage.text : null;
            mCallback = null;
            mConfirmCallback = null;
            mInputCallback = null;

            ClosePanel(() =>
            {
                if (callback != null)
                {
                    callback();
                }
                if (confirmCallback != null)
                {
                    confirmCallback(inConfirmed);
                }
                if (inputCallback != null)
                {
                    inputCallback(inConfirmed ? input : null);
                }
            });
        }
    }
}
