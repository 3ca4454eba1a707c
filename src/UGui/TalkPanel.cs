using System;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Story talk shown over the screen: a main talk (portraits and a talk box, TalkNormalUI) or,
    /// for a bubble-talk conversation with a speaking object, speech bubbles over the map
    /// (TalkBubbleUI). The player taps through the lines; the panel closes when the talk has
    /// ended, then inFinished runs.
    /// </summary>
    public class TalkPanel : BaseUiPanel
    {
        public TalkNormalUI NormalUI;
        public TalkBubbleUI BubbleUI;

        private Action mFinished;

        /// <summary>
        /// The event object that speaks, if the talk came from one, and its character.
        /// </summary>
        public Transform Speaker { get; private set; }
        public int SpeakerCharacterId { get; private set; }

        /// <summary>
        /// Plays the conversation inConversationId of the Conversation table; inFinished runs
        /// when it ends.
        /// </summary>
        public void Play(int inConversationId, Action inFinished)
        {
            Play(ManagerData.GameData.GetConversation(inConversationId), inFinished);
        }

        /// <summary>
        /// Plays inTalk from its first line; inFinished runs when the panel has closed after the
        /// last line, or at once when the conversation has no lines.
        /// </summary>
        public void Play(baseConversation inTalk, Action inFinished, Transform inSpeaker = null, int inCharacterId = 0)
        {
            mFinished = inFinished;
            Speaker = inSpeaker;
            SpeakerCharacterId = inCharacterId;
            if (inTalk.Talks == null || inTalk.Talks.Count == 0)
            {
                OnTalkEnded();
                return;
            }

            bool bubble = inTalk.TType == E_TalkType.BubbleTalk && inSpeaker != null;
            UIHelper.SetActive(NormalUI, !bubble);
            UIHelper.SetActive(BubbleUI, bubble);
            if (bubble)
            {
                BubbleUI.Play(inTalk, OnTalkEnded, inSpeaker, inCharacterId);
            }
            else
            {
                NormalUI.Play(inTalk, OnTalkEnded);
            }
        }

        /// <summary>
        /// The back key taps the talk on.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            if (BubbleUI != null && BubbleUI.gameObject.activeSelf)
            {
                BubbleUI.OnNextClick();
            }
            else if (NormalUI != null)
            {
                NormalUI.OnClickNext();
            }
        }

        private void OnTalkEnded()
        {
            Action finished = mFinished;
            mFinished = null;
            ClosePanel(finished);
        }
    }
}
