using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Story talk shown over the screen, one line of a conversation at a time; the player taps
    /// through the lines. inFinished runs once the talk has ended.
    /// </summary>
    public class TalkPanel : BaseUiPanel
    {
        public Text TextName;
        public Text TextTalk;

        private Action mFinished;
        private List<baseTalk> mTalks;
        private int mTalkIndex;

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
        /// Plays the lines of inTalk from the first; inFinished runs when the last has been
        /// tapped through, or at once when the conversation has no lines.
        /// </summary>
        public void Play(baseConversation inTalk, Action inFinished, Transform inSpeaker = null, int inCharacterId = 0)
        {
            mFinished = inFinished;
            mTalks = inTalk.Talks ?? new List<baseTalk>();
            mTalkIndex = 0;
            Speaker = inSpeaker;
            SpeakerCharacterId = inCharacterId;
            ShowTalk();
        }

        /// <summary>
        /// Tap on the talk: the next line, or the end after the last.
        /// </summary>
        public void OnClickNext()
        {
            mTalkIndex++;
            ShowTalk();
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

        private void ShowTalk()
        {
            if (mTalks == null || mTalkIndex >= mTalks.Count)
            {
                OnClickSkip();
                return;
            }
            baseTalk talk = mTalks[mTalkIndex];
            UIHelper.SetText(TextName, talk.CharacterName);
            UIHelper.SetText(TextTalk, talk.ShowText);
        }
    }
}
