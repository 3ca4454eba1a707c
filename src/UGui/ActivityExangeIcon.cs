/*
 * Shows one exchange entry of an activity. Refresh stores the entry, its position and the activity
 * id, looks up the gacha the entry draws from, and hides the whole object unless the entry exists,
 * the gacha's first table has a gift and the entry has at least one ticket cost. The first gift
 * becomes the icon and the first cost goes on the ticket widget. RefreshCount then shows how many
 * exchanges remain and tints the text when none remain or tickets fall short. DoTweening starts or
 * stops an endless bobbing motion on the transform cached in Awake.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using DG.Tweening;

    public class ActivityExangeIcon : MonoBehaviour
    {
        public GeneralIcon LotteryIcon;
        public TicketUI Ticket;
        public Text TextRestCount;
        public Image ImageFrame;

        protected ExangeActivity	mData;
        protected baseLottery		mLottery;
        protected int				mIndex;
        protected int				mActivityId;

        Transform					MyTransform;
        DG.Tweening.Tween			MyTween;

        public int MyIndex
        {
            get { return mIndex; }
        }

        public int MyActivityId
        {
            get { return mActivityId; }
        }

        public ExangeActivity MyData
        {
            get { return mData; }
        }

        public baseLottery MyLottery
        {
            get { return mLottery; }
        }

        /// <summary>
        /// True only when the player holds at least the required count of every ticket in the
        /// entry's costs, and true for an empty cost list. For example, a cost of 3 of ticket A
        /// against 2 held gives false. It reads MyData directly, so Refresh must have stored a
        /// non-null entry first.
        /// </summary>
        public bool IsEnougth
        {
            get
            {
                bool bEnougth = true;
                for(int index = 0; index < MyData.ConsumeData.Count; ++index)
                {
                    ExangeData consumeData = MyData.ConsumeData[index];

                    int ticketCount = ManagerSave.Player.GetTicketCount(consumeData.TicketId);
                    if (( consumeData.TicketCount ) > ticketCount )
                        return false;
                }
                return bEnougth;
            }
        }
        void Destroy()
        {
            MyTransform = null;
            MyTween = null;
        }
        void Awake()
        {
            MyTransform = transform;
        }

        public void Refresh(ExangeActivity inData, int inIdx, int inActivityId)
        {
            mData = inData;
            mIndex = inIdx;
            mActivityId = inActivityId;

            UIHelper.SetActive(this.gameObject, mData != null);

            if (mData == null) return;

            mLottery = ManagerData.GameData.GetGacha(mData.LotteryId);
            List<baseLotteryTable> tables = mLottery.Tables;

            // Only the first gift of the first table is displayed, so the entry is hidden when
            // that table is missing or has no gifts.
            UIHelper.SetActive(this.gameObject, tables.Count > 0 && tables[0].Gifts.Count > 0);

            if (tables.Count == 0 || tables[0].Gifts.Count == 0) return;

            if (LotteryIcon != null)
            {
                LotteryIcon.Refresh( new OwnerKindData( tables[0].Gifts[0] ) );
            }

            // Only the first cost is displayed, while IsEnougth still checks every cost in the
            // list.
            if( Ticket != null && mData.ConsumeData.Count > 0 )
            {
                ExangeData consumeData = mData.ConsumeData[0];
                Ticket.Refresh( consumeData.TicketId, consumeData.TicketCount );
                UIHelper.SetActive(Ticket, true);
            }
            else
            {
                UIHelper.SetActive(Ticket, false);

                // not available in database! unactivate it.
                UIHelper.SetActive(this.gameObject, false);
            }

            RefreshCount();
        }

        public void RefreshFrame(string inFrame)
        {
            if (ImageFrame != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync( inFrame, E_BundleKind.Gacha, ImageFrame );
            }
        }

        /// <summary>
        /// The remaining-count text is force-coloured when the count is 0, and the ticket widget is
        /// force-coloured when any cost is not covered.
        /// </summary>
        public void RefreshCount()
        {
            int count = GetAvaliableCount();

            bool bHaveEnougth = IsEnougth;

            UIHelper.SetText(TextRestCount, count.ToString());
            UIHelper.SetForceColor(TextRestCount, count == 0);
            if (Ticket != null)
                Ticket.UseForceColor = !bHaveEnougth;
        }

        public int GetAvaliableCount()
        {
            return ManagerSave.Player.ActivityExchange.GetAvaliableCount( mActivityId, mIndex );
        }

        /// <summary>
        /// Passing true while a tween already exists does nothing, so repeated calls never stack
        /// tweens. The offset is +10 or -10 local units, picked at random because Range(0,2)
        /// returns 0 or 1, over 1 to 1.5 seconds. It loops forever back and forth, relative to the
        /// starting position.
        /// </summary>
        public void DoTweening( bool bActive )
        {
            if(bActive)
            {
                if (MyTween == null)
                {
                    MyTween = MyTransform.DOLocalMoveY(
                                                UnityEngine.Random.Range(0,2) > 0 ? 10f : -10f,
                                                UnityEngine.Random.Range(1f, 1.5f))
                                                .SetLoops(-1, DG.Tweening.LoopType.Yoyo)
                                                .SetRelative(true)
                                                .SetEase(DG.Tweening.Ease.InOutSine);
                }
            }
            else
            {
                // The reference is cleared after Kill so that a later call with true builds a
                // fresh tween.
                if (MyTween != null)
                {
                    MyTween.Complete();
                    MyTween.Kill();
                    MyTween = null;
                }
            }
        }
    }
}
