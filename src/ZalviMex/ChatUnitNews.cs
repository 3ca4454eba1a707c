/*
 * Chat row for a news entry, showing its time and display text.
 */
using UnityEngine;
using UnityEngine.UI;

using UGui;
using DG.Tweening;
namespace ZalviMex
{
    public class ChatUnitNews : ChatUnitBase
    {

        public override void OnRefresh()
        {
            UpdateTime();
            UIHelper.SetText(MessageText, ChatData.DisplayNews);
        }

    }
}
