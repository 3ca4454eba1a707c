/*
 * Base for guild chat rows: Data is cast to a guild news record, which supplies the message time
 * and the formatted time label for subclasses.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using UGui;
using DG.Tweening;

namespace ZalviMex
{
    public class ChatUnitBase : BaseChildComponent
    {
        [SerializeField]
        public Text MessageText;

        [SerializeField]
        public Text TimeText;

        /// <summary>
        /// The cast throws if Data holds anything other than a GuildNews, so rows must only be
        /// given that type.
        /// </summary>
        protected NetworkData.GuildNews ChatData { get{ return (NetworkData.GuildNews)this.Data; } }

        public DateTime MsgTime { get { return ChatData.NewsTime; } }

        public void UpdateTime()
        {
            // The label is formatted from ChatData.time, a separate field from the NewsTime
            // returned by MsgTime.
            UIHelper.SetText(TimeText, Util.DateTimeHelper.GetMessageTime(ChatData.time));
        }
    }
}
