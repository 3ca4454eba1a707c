namespace UGui
{
    /// <summary>
    /// Options for a toy on its place in the base: recharge, remove, replace or finish now. The
    /// chosen option closes the panel and goes to the base's ToyPlaceManager.
    /// </summary>
    public class ToyOptionPanel : BaseUiPanel
    {
        /// <summary>
        /// The option the panel was closed with.
        /// </summary>
        public enum ECloseType
        {
            Recharge,
            Remove,
            Replace,
            FinishNow,
        }

        /// <summary>
        /// The toy place the options are for.
        /// </summary>
        public ToyPlaceHolder PlaceHolder { get; private set; }

        public void Refresh(ToyPlaceHolder inPlaceHolder)
        {
            PlaceHolder = inPlaceHolder;
        }

        public void OnButtonRechargeClicked()
        {
            Close(ECloseType.Recharge);
        }

        public void OnButtonRemoveClicked()
        {
            Close(ECloseType.Remove);
        }

        public void OnButtonReplaceClicked()
        {
            Close(ECloseType.Replace);
        }

        public void OnButtonFinishNowClicked()
        {
            Close(ECloseType.FinishNow);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        private void Close(ECloseType inCloseType)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ToyPlaceHolder placeHolder = PlaceHolder;
            ClosePanel(() =>
            {
                if (MainGameBasePanel.Instance != null && MainGameBasePanel.Instance.ToyPlaceManager != null)
                {
                    MainGameBasePanel.Instance.ToyPlaceManager.OnToyOptionPanelClose(placeHolder, inCloseType);
                }
            });
        }
    }
}
