/*
 * Asks for a new password as soon as the panel opens, checks it locally, sends it to the server,
 * and on success saves and shows the account ID and password the server returns. BeforeOpen hides
 * RootPanel and opens an input box. Its callback accepts only 6 to 10 ASCII letters or digits,
 * then calls SetFastPwd. The reply goes through ServerCallbackCheck; a failed check closes the
 * panel, otherwise acc and pwd go to ShowPwsSuccess. Rejected input shows an error message and
 * closes the panel.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;

namespace UGui
{
    public class SetPasswordPanel : BaseUiPanel
    {
        #region Public Fields
        public const string Name = "UGuiPrefabs/SetPasswordPanel";
        public static string strSetPasswordPref = "SetPassword";

        /// <summary>
        /// Holds the account and password display; stays hidden until a reply carrying both values
        /// arrives.
        /// </summary>
        public GameObject RootPanel;

        public Text TextPlayerID;
        public Text TextPlayerPwd;
        #endregion

        #region Override Methods
        public override void BeforeOpen()
        {
            // Hidden before prompting so credentials shown by an earlier successful opening are
            // not visible while the new request is pending.
            UIHelper.SetActive(RootPanel, false);

            ShowSettingMessage();
        }
        #endregion

        #region Public Methods
        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
        #endregion

        #region Message Box
        public void ShowSettingMessage()
        {
            MessageBox.ShowInputMessage(
                LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"),
                LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"),
                result =>
                {
                    // Bounds are inclusive: "abc12" (5 characters) fails, "abc123" (6) and a
                    // 10-character value pass, and 11 characters fail. Null or empty input also
                    // falls through to the shared error path.
                    if (!string.IsNullOrEmpty(result) && result.Length >= 6 && result.Length <= 10)
                    {
                        // The anchored pattern requires every character to be an ASCII letter or
                        // digit, so "abc_123" or "pässword" is rejected.
                        var regex = new Regex(@"^[A-Za-z0-9]+$");

                        if (regex.IsMatch(result))
                        {
                            var obj = new JSONObject();
                            obj.AddField("pwd", result);
                            // The request body is the JSON object {"pwd": result}; the lambda runs
                            // once the server answers.
                            ManagerConnect.Revision.SetFastPwd(obj, _value =>
                            {
                                // On a failed check the panel simply closes, and RootPanel stays
                                // hidden.
                                if (!ManagerInfo.ServerCallbackCheck(
                                    LocalizeManager.Instance.GetMessage("EventObj_Error"), _value, null))
                                {
                                    ClosePanel();
                                    return;
                                }

                                // The stored and displayed values come from the server reply, not
                                // from the typed text.
                                string acc = _value.GetStrValue("acc");
                                string pwd = _value.GetStrValue("pwd");

                                ShowPwsSuccess(acc, pwd);
                            });

                            // Skips the error path below, which only invalid input reaches.
                            return;
                        }
                    }

                    MessageBox.ShowMessage(
                        LocalizeManager.Instance.GetMessage("EventObj_Error"),
                        LocalizeManager.Instance.GetMessage("SystemPanel_PwsError"));

                    ClosePanel();
                },
                LocalizeManager.Instance.GetMessage("SystemPanel_EnterPassword"));
        }

        /// <summary>
        /// Both values must be non-empty. The saved AccountData is loaded, changed and saved again,
        /// so its other fields keep their loaded values. The two texts fill localized templates
        /// with the values as format argument {0}.
        /// </summary>
        private void ShowPwsSuccess(string inAcc, string inPws)
        {
            if (!string.IsNullOrEmpty(inAcc) && !string.IsNullOrEmpty(inPws))
            {
                AccountData account = AccountHelper.Load();
                account.AccountID = inAcc;
                account.AccountPassword = inPws;
                AccountHelper.Save(account);

                UIHelper.SetActive(RootPanel, true);
                UIHelper.SetText(TextPlayerID, String.Format(LocalizeManager.Instance.GetMessage("SystemPanel_PlayerAcc"), inAcc));
                UIHelper.SetText(TextPlayerPwd, String.Format(LocalizeManager.Instance.GetMessage("SystemPanel_PlayerPwd"), inPws));
            }
            else
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("EventObj_Error"), LocalizeManager.Instance.GetMessage("SystemPanel_PwsError"));
                ClosePanel();
            }
        }
        #endregion
    }
}
