/*
 * Handles two code-redemption forms, one for serial numbers and one for friend codes. Opening the
 * panel clears both inputs and disables both buttons. Typing enables a button only when its field
 * has text; the friend-code button also requires that the friend-code gift has not been taken. On
 * a successful server reply the reward is applied and shown through RewardPanelHelper, a tracker
 * event is logged and the field is cleared. A successful friend code also marks the gift as taken.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    public class ExchangePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ExchangePanel";
        public UnityEngine.UI.InputField InputSerial;
        public UnityEngine.UI.InputField InputFc;
        public UnityEngine.UI.Button ButtonSerial;
        public UnityEngine.UI.Button ButtonFc;
        
        public override void BeforeOpen()
        {
            UGui.UIHelper.SetText(this.InputSerial, string.Empty);
            UGui.UIHelper.SetText(this.InputFc, string.Empty);
            UGui.UIHelper.SetInteractable(this.ButtonSerial, false);
            UGui.UIHelper.SetInteractable(this.ButtonFc, false);
        }
        
        public void OnButtonCloseClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
            this.ClosePanel(null);
        }
        
        public void OnButtonSerailClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            this.SendExchangeSerailToServer(UGui.UIHelper.GetText(this.InputSerial));
        }
        
        public void OnButtonFcClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            this.SendExchangeFcToServer(UGui.UIHelper.GetText(this.InputFc));
        }
        
        public void OnInputSerailChanged(string inString)
        {
            string a = UGui.UIHelper.GetText(this.InputSerial);
            // For example, an empty field leaves the button disabled and one character enables it.
            UGui.UIHelper.SetInteractable(this.ButtonSerial, a.Length > 0);
        }
        
        public void OnInputFriendCodeChanged(string inString)
        {
            string a = UGui.UIHelper.GetText(this.InputFc);
            // Once FcGiftTaken is true, this button stays disabled whatever is typed.
            UGui.UIHelper.SetInteractable(this.ButtonFc, ManagerSave.Player.FcGiftTaken == false && a.Length > 0);
        }
        
        private void SendExchangeSerailToServer(string inCode)
        {
            ManagerConnect.Register.RequestNumberExchange(inCode, (bool ret, ZalviMex.NetworkData.ResponseExchange response) =>
            {
                // On failure nothing changes, and the typed code stays in the field.
                if(ret == false)
                {
                    return;
                }
                ZalviMex.NetworkData.RewardData rewardData = response.reward;
                LogParam inlogparam = new LogParam();
                // Both forms log the same event name and differ only in Action ("SerailNumber" or
                // "FriendCode").
                inlogparam.Event = Enum.GetName(typeof(eTrackerEvent), eTrackerEvent.SerailExange);
                inlogparam.Action = "SerailNumber";
                inlogparam.Label = string.Empty;
                inlogparam.Value = 0;
                ZalviMex.RewardPanelHelper.UpdatePlayerAndShowPanel(rewardData, inlogparam, null);
                UGui.UIHelper.SetText(this.InputSerial, string.Empty);
            });
        }
        
        private void SendExchangeFcToServer(string inCode)
        {
            ManagerConnect.Info.RequestFriendCode(inCode, (bool ret, ZalviMex.NetworkData.ResponseExchange response) =>
            {
                if(ret == false)
                {
                    return;
                }
                ZalviMex.NetworkData.RewardData rewardData = response.reward;
                LogParam inlogparam = new LogParam();
                inlogparam.Event = Enum.GetName(typeof(eTrackerEvent), eTrackerEvent.SerailExange);
                inlogparam.Action = "FriendCode";
                inlogparam.Label = string.Empty;
                inlogparam.Value = 0;
                ZalviMex.RewardPanelHelper.UpdatePlayerAndShowPanel(rewardData, inlogparam, null);
                // Set before the button is disabled, so later edits in OnInputFriendCodeChanged
                // keep it disabled.
                ManagerSave.Player.FcGiftTaken = true;
                UGui.UIHelper.SetText(this.InputFc, string.Empty);
                UGui.UIHelper.SetInteractable(this.ButtonFc, false);
            });
        }
    }
}
