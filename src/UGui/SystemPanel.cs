/*
 * Settings hub whose button handlers open other panels through CanvasControl. Most handlers play
 * the Enter sound first. Some then call Refresh or OnRefresh on the returned panel so its content
 * is reloaded every time it is shown. BeforeOpen resets which optional buttons are visible on each
 * opening. Most handlers leave this panel open beneath the new one; the exchange handler closes
 * it, and the member-center handler opens no panel but hands off to the framework.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;

using ZalviMex;

namespace UGui
{
    public class SystemPanel : BaseUiPanel
    {
        #region Public Fields
        public const string Name = "UGuiPrefabs/SystemPanel";
        /// <summary>
        /// Visibility of these four buttons is forced by BeforeOpen, whatever the prefab sets.
        /// </summary>
        public Button FacebookConnectBtn;
        public Button ButtonMemberCenter;
        public Button ButtonPolicies;
        public Button ButtonService;
        #endregion

        #region Public Properties
        public bool SystemConnect { get; protected set; }
        #endregion

        #region Override Methods
        /// <summary>
        /// Runs on every opening: only ButtonMemberCenter is shown, and the Facebook, policies and
        /// service buttons are hidden.
        /// </summary>
        public override void BeforeOpen()
        {
            UIHelper.SetActive(FacebookConnectBtn, false);
            UIHelper.SetActive(ButtonMemberCenter, true);
            UIHelper.SetActive(ButtonPolicies, false);
            UIHelper.SetActive(ButtonService, false);
        }
        #endregion

        #region Public Methods
        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        public void OnSettingButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            CanvasControl.Instance.ShowPanel<OptionPanel>(OptionPanel.Name);
        }

        public void OnAnnouceButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // ShowPanel returns the panel instance, which is refreshed right away so the
            // announcements are reloaded on each click.
            var panel = CanvasControl.Instance.ShowPanel<AnnouncePanel>(AnnouncePanel.Name);
            panel.Refresh();
        }

        public void OnLoginBounceButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<DailyLoginRewardPanel>(DailyLoginRewardPanel.Name);
            panel.Refresh();
        }

        public void OnNotifyButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<NotifyOptionPanel>(NotifyOptionPanel.Name);
            panel.Refresh();
        }

        /// <summary>
        /// Opens and refreshes the staff list without playing a sound.
        /// </summary>
        public void OnStaffButtonClicked()
        {
            var panel = CanvasControl.Instance.ShowPanel<StaffListPanel>(StaffListPanel.Name);
            panel.Refresh();
        }

        /// <summary>
        /// Uses the same TermsOfServicePanel as OnCSButtonClicked; the argument 0 here versus 1
        /// there selects which content it shows.
        /// </summary>
        public void OnLicenseAgreeButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<TermsOfServicePanel>(TermsOfServicePanel.Name);
            panel.OnRefresh(0);
        }

        public void OnCSButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<TermsOfServicePanel>(TermsOfServicePanel.Name);
            panel.OnRefresh(1);
        }

        public void OnFacebookConnectButtonClicked()
        {

        }

        /// <summary>
        /// The only handler that closes this panel after opening the target panel.
        /// </summary>
        public void OnButtonExchangeClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            CanvasControl.Instance.ShowPanel<ExchangePanel>(ExchangePanel.Name);
            ClosePanel();
        }

        public void OnButtonPersonalClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            CanvasControl.Instance.ShowPanel<PersonalPanel>(PersonalPanel.Name);
        }

        /// <summary>
        /// Opens no panel here; control passes to the framework's MemberCenter call.
        /// </summary>
        public void OnButtonMemberCenterClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            FrameworkManager.GetFramework<ZalvaLiaFramework>().MemberCenter();
        }
        #endregion
    }
}
