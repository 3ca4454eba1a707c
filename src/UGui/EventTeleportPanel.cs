/*
 * Shows the exit prompt for the teleport point the player is standing at. BeforeOpen takes the
 * current teleport from TeleportSingleton and shows its message, or the default one. AfterOpen
 * closes the panel if no teleport was found. Confirming hides the panel and turns off player
 * control. A Teleport-type exit then plays a full-screen fade that loads the entry info and
 * restores control. A ChangeMap-type exit switches to the teleport's event map.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    public class EventTeleportPanel : BaseUiPanel
    {
        public string DefaultExitText;
        public UnityEngine.UI.Text ExitText;
        public UGui.FullScreenPanel.eFullScreenColor FadeColor;
        public float FadeDuration;
        public static string Name;
        protected ZalviMex.EventTeleport mTeleport;
        
        public EventTeleportPanel()
        {
            this.FadeDuration = 0.5f;
        }
        
        public override void BeforeOpen()
        {
            this.mTeleport = ZalviMex.TeleportSingleton.Instance.GetEventTeleport();
            // Both branches pass a localization key. The default key is used when there is no
            // teleport or its message is empty.
            UGui.UIHelper.SetText(this.ExitText, this.mTeleport == null || string.IsNullOrEmpty(this.mTeleport.TeleportMessage) != false ? LocalizeManager.Instance.GetMessage(this.DefaultExitText) : LocalizeManager.Instance.GetMessage(this.mTeleport.TeleportMessage));
        }
        
        public override void AfterOpen()
        {
            if(this.mTeleport == null)
            {
                UnityEngine.Debug.LogWarning("EventTeleportPanel open failed, teleport not found.");
                this.ClosePanel(null);
            }
        }
        
        public void OnExitClick()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if(this.mTeleport == null)
            {
                UnityEngine.Debug.LogWarning("OnExitClick failed because teleport info not found.");
                return;
            }
            UGui.CanvasControl.Instance.HidePanel< UGui.EventTeleportPanel >(null);
            // Control is turned off before either action. Only the Teleport branch turns it back
            // on, in the fade's second callback.
            ZalviMex.TeleportSingleton.Instance.SetControlActive(false);
            switch(this.mTeleport.Type)
            {
                case ZalviMex.EventTeleport.eTeleportType.Teleport:
                {
                    this.ProcessTeleport();
                    break;
                }
                case ZalviMex.EventTeleport.eTeleportType.ChangeMap:
                {
                    this.ProcessChangeScene();
                    break;
                }
            }
        }
        
        private void ProcessTeleport()
        {
            UGui.FullScreenPanel inPanel = UGui.CanvasControl.Instance.ShowPanel< UGui.FullScreenPanel >("UGuiPrefabs/FullScreenPanel", null);
            if(inPanel != null)
            {
                // The first callback loads the entry info and the second re-enables player
                // control; the fade uses the configured duration and color.
                inPanel.Play(this.FadeDuration, () =>
                {
                    ZalviMex.TeleportSingleton.Instance.LoadEntryInfo();
                }, () =>
                {
                    ZalviMex.TeleportSingleton.Instance.SetControlActive(true);
                }, this.FadeColor, false);
            }
        }
        
        private void ProcessChangeScene()
        {
            ManagerMain.GameMain.ChangeEventScene(this.mTeleport.MapId, null);
        }
        
        public override void OnBackButtonClicked()
        {
        }
        
        static EventTeleportPanel()
        {
            // Name is assigned in the static constructor rather than as a const.
            EventTeleportPanel.Name = "UGuiPrefabs/EventTeleportPanel";
        }
    }
}
