using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    /// <summary>
    /// Countdown text (hh:mm:ss) to a game-time moment; runs its callback once when the
    /// countdown reaches zero.
    /// </summary>
    public class TimerUI : MonoBehaviour
    {
        public Text TextTime;

        private DateTime mEndTime;
        private Action mOnTimesUp;
        private bool mRunning;

        /// <summary>
        /// Counts down to inEndTime (game time, DateTimeHelper.DateTimeNow); inOnTimesUp runs
        /// when it is reached.
        /// </summary>
        public void SetCountdownDateTime(DateTime inEndTime, Action inOnTimesUp = null)
        {
            mEndTime = inEndTime;
            mOnTimesUp = inOnTimesUp;
            mRunning = true;
            Tick();
        }

        /// <summary>
        /// Counts down to a time as the server writes it (DateTimeHelper.GetDateTime).
        /// </summary>
        public void SetCountdownDateTime(string inEndTime, Action inOnTimesUp = null)
        {
            SetCountdownDateTime(DateTimeHelper.GetDateTime(inEndTime), inOnTimesUp);
        }

        /// <summary>
        /// Counts down inSeconds from now, with no callback; 0 stops the timer at zero.
        /// </summary>
        public void SetCountdownSeconds(float inSeconds)
        {
            SetCountdownDateTime(DateTimeHelper.DateTimeNow.AddSeconds(inSeconds), null);
        }

        void Update()
        {
            if (mRunning)
            {
                Tick();
            }
        }

        private void Tick()
        {
            int left = DateTimeHelper.GetLeftSeconds(mEndTime);
            UIHelper.SetText(TextTime, DateTimeHelper.SecondsToTimeString(left));
            if (left > 0)
            {
                return;
            }

            mRunning = false;
            Action onTimesUp = mOnTimesUp;
            mOnTimesUp = null;
            if (onTimesUp != null)
            {
                onTimesUp();
            }
        }
    }
}
