/*
 * Recovers a fast-play account from an account id and password. A caller registers a callback with
 * Refresh, and ClosePanel calls it once with the result. The confirm button is enabled only for a
 * non-empty account and a password within the size limits. When the server confirms, the
 * credentials are saved into the local account data as FastPlay, and a message is shown whose
 * dismissal closes the panel. A failure closes the panel at once and reports false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
    public class FindAccountFastPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/FindAccountFastPanel";
        /// <summary>
        /// Passwords of PasswordSizeMin to PasswordSizeMax characters enable the confirm button.
        /// </summary>
        public const int PasswordSizeMax = 12;
        public const int PasswordSizeMin = 6;
        public UnityEngine.UI.InputField InputAccount;
        public UnityEngine.UI.InputField InputPassword;
        public UnityEngine.UI.Button ButtonConfirm;
        /// <summary>
        /// The result that ClosePanel passes to the callback. It is reset to false on every open.
        /// </summary>
        private bool bSuccess;
        private System.Action<bool> mCallback;
        
        private void OnDestroy()
        {
            // Drops the callback so a destroyed panel holds no reference to it.
            this.mCallback = null;
        }
        
        public override void BeforeOpen()
        {
            this.bSuccess = false;
            UGui.UIHelper.SetInteractable(this.ButtonConfirm, false);
            UGui.UIHelper.SetText(this.InputAccount, string.Empty);
            UGui.UIHelper.SetText(this.InputPassword, string.Empty);
        }
        
        public override void ClosePanel(System.Action inCallback = null)
        {
            // The callback is invoked and cleared before the base close, so repeated closes report
            // only once.
            if(this.mCallback != null)
            {
                this.mCallback(this.bSuccess);
                this.mCallback = null;
            }
            base.ClosePanel(inCallback);
        }
        
        public void OnButtonCloseClicked()
        {
            this.ClosePanel(null);
        }
        
        /// <summary>
        /// ClosePanel consumes this callback. BeforeOpen does not clear it.
        /// </summary>
        public void Refresh(System.Action<bool> inCallback)
        {
            this.mCallback = inCallback;
        }
        
        public void OnInputTextChanged()
        {
            string account = UGui.UIHelper.GetText(this.InputAccount);
            string password = UGui.UIHelper.GetText(this.InputPassword);
            // For example, a 5-character password leaves the button disabled, 6 or 12 characters
            // enable it, and 13 disable it again.
            bool inInteractable = string.IsNullOrEmpty(account) == false && password.Length >= PasswordSizeMin && password.Length <= PasswordSizeMax;
            UGui.UIHelper.SetInteractable(this.ButtonConfirm, inInteractable);
        }
        
        public void OnButtonConfirmClicked()
        {
            string inputAcc = UGui.UIHelper.GetText(this.InputAccount);
            string inputPwd = UGui.UIHelper.GetText(this.InputPassword);
            // Checks only that both fields are non-empty; the length limits are enforced only
            // through the button's interactable state.
            if(string.IsNullOrEmpty(inputAcc) || string.IsNullOrEmpty(inputPwd))
            {
                return;
            }
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            ManagerConnect.Revision.RequestFindAccountFast(inputAcc, inputPwd, (bool ret, ZalviMex.NetworkData.ResponseFindMyAccount response) =>
            {
                if(ret == false || response == null || response.IsSuccess == false)
                {
                    this.bSuccess = false;
                    this.ClosePanel(null);
                    return;
                }
                // Loads the existing account data and overwrites just the type, id and password
                // before saving, so any other fields keep their values.
                ZalviMex.NetworkData.AccountData inData = ZalviMex.NetworkData.AccountHelper.Load();
                inData.AccountType = ZalviMex.NetworkData.eAccountType.FastPlay;
                inData.AccountID = inputAcc;
                inData.AccountPassword = inputPwd;
                ZalviMex.NetworkData.AccountHelper.Save(inData);
                this.bSuccess = true;
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("FindAccountFastPanel_Success"), () =>
                {
                    this.ClosePanel(null);
                });
            });
        }
    }
}
