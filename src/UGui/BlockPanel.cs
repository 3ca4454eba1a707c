namespace UGui
{
    /// <summary>
    /// Transparent panel over the screen that takes every touch while an event is running; the
    /// event manager closes it when the event hands control back.
    /// </summary>
    public class BlockPanel : BaseUiPanel
    {
        /// <summary>
        /// The back key does not close the block; only the event that opened it does.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }
    }
}
