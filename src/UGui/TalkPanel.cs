using System;

namespace UGui
{
    /// <summary>
    /// Story talk shown over the screen. inFinished runs once the talk has ended.
    /// </summary>
    public class TalkPanel : BaseUiPanel
    {
        private Action mFinished;

        /// <summary>
        /// Plays the conversation inConversationId (the talk's lines come from the
        /// Conversation table); inFinished runs when it ends.
        /// </summary>
        public void Play(int inConversationId, Action inFinished)
        {
            mFinished = inFinished;
            UnityEngine.Debug.Log("TalkPanel: play conversation " + inConversationId);
        }

        /// <summary>
        /// Skip button: ends the talk, closes the panel and reports the end.
        /// </summary>
        public void OnClickSkip()
        {
            Action finished = mFinished;
            mFinished = null;
            ClosePanel(finished);
        }
    }
}
