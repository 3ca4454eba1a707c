/*
 * Queues text messages and scrolls them one at a time across a strip. Each message slides from the
 * right offset to the centre, waits there, then slides out to the left offset. MyTweener is
 * non-null while a message is moving, which keeps PickNews from starting another one. When a
 * message leaves, the next queued one starts, or the panel closes once the queue is empty.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class NewsTickerPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/NewsTickerPanel";
        public float MoveDuration = 5f;
        public float LeaveDuration = 4f;
        public float MiddleWaitTime = 3f;
        public RectTransform RootTran;
        public RectTransform TextTran;
        public Text TextMessage;

        protected List<string> MessageQueue;

        /// <summary>
        /// Offset from the centre used for both the start position (+) and the end position (-).
        /// For example, a strip 800 wide and a text 300 wide give 400 + 150 = 550.
        /// </summary>
        public float MoveDistance
        {
            get
            {
                return RootTran.GetWidth() / 2f + TextTran.GetWidth() / 2f;
            }
        }
        private Tweener MyTweener;

        private void OnDestroy()
        {
            MyTweener = null;
        }

        private void Awake()
        {
            MessageQueue = new List<string>();
        }

        public override void AfterOtherPanelShow()
        {
            // With an active loading panel found, the ticker keeps its place. Otherwise it moves
            // to the last sibling and the panels are re-sorted.
            LoadingPanel loading = CanvasControl.Instance.FindPanel<LoadingPanel>();
            if (loading != null && loading.isActiveAndEnabled)
            {
                // do nothing
                return;
            }

            // reset it. 讓新的在比較上層, Loading Panel 最上層
            transform.SetAsLastSibling();
            CanvasControl.Instance.ResortingPanel();

        }

        public override void BeforeOpen()
        {

        }

        public void AddNews(List<string> inList)
        {
            for (int loop = 0; loop < inList.Count; loop++)
            {
                AddNews(inList[loop]);
            }
        }

        public void AddNews(string inMessage)
        {
            // Null and empty strings are dropped, so they never take a turn in the queue.
            if (string.IsNullOrEmpty(inMessage))
            {
                // do nothing
                return;
            }
            MessageQueue.Add(inMessage);
            PickNews();
        }

        protected void PickNews()
        {
            if (MessageQueue.Count == 0)
            {
                return;
            }

            if (MyTweener != null)
            {
                // 目前正在跑馬燈, 不啟動加入 news
                return;
            }
            UIHelper.SetText(TextMessage, MessageQueue[0]);
            MessageQueue.RemoveAt(0);

            SetMessageToStart();

            MoveMessageToMiddle();
        }

        private void SetMessageToStart()
        {
            TextTran.localPosition = new Vector3(MoveDistance, TextMessage.transform.localPosition.y, TextMessage.transform.localPosition.z);
        }

        private void MoveMessageToMiddle()
        {
            // Moves linearly to x = 0 over MoveDuration. OnMessageToMiddle then replaces
            // MyTweener, so the field stays non-null until the message has fully left.
            MyTweener = TextTran.DOLocalMoveX(0, MoveDuration)
                .SetEase(Ease.Linear)
                .SetAutoKill(true)
                .OnComplete(OnMessageToMiddle);
        }

        private void OnMessageToMiddle()
        {
            MyTweener = TextTran.DOLocalMoveX(-MoveDistance, LeaveDuration)
                .SetEase(Ease.Linear)
                .SetAutoKill(true)
                .SetDelay(MiddleWaitTime)
                .OnComplete(OnMessageToDestination);
        }

        private void OnMessageToDestination()
        {
            MyTweener = null;
            if (MessageQueue.Count > 0)
            {
                PickNews();
                return;
            }
            ClosePanel(null);
        }
    }
}
