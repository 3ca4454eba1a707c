/*
 * Holds a buff received from the server and derives its client-side state from the current time.
 * BuffData keeps the kind, the type and an optional BuffEffect; ToyStatus and IsTimeOut read the
 * effect's end time, and Info resolves the effect's shop item from game data. BuffEffect turns its
 * time string into an end DateTime and measures remaining time against DateTimeHelper.DateTimeNow
 * on every read, so its values change as the clock advances. RequestBuffReward and
 * ResponseBuffReward are the message shapes for claiming a buff reward.
 */
using System;
using Util;

namespace ZalviMex
{
    namespace NetworkData
    {
        public class BuffData
        {
            public int buff_kind;
            public int buff_type;
            public BuffEffect buff_effect;

            public baseShopItem Info { get { return ManagerData.GameData.GetShopItem(buff_effect.shopitem_id); } }

            #region 仅限客户端
            public E_BuffKind Kind { get { return (E_BuffKind) buff_kind; } }

            /// <summary>
            /// No effect means Idle and an unexpired effect means Working; once expired, a buff
            /// whose type is Getting goes back to Idle and any other type becomes Getting.
            /// </summary>
            public E_ToyStatus ToyStatus
            {
                get
                {
                    if (buff_effect == null)
                        return E_ToyStatus.Idle;
                    if (IsTimeOut == false)
                        return E_ToyStatus.Working;
                    return buff_type == (int) E_BuffType.Getting ? E_ToyStatus.Idle : E_ToyStatus.Getting;
                }
            }

            /// <summary>
            /// Copies the effect into a new BuffEffect, so later edits to inBuff do not reach this
            /// instance, and clears IsCollected so the refreshed buff starts uncollected.
            /// </summary>
            public void SetData(BuffData inBuff)
            {
                buff_kind = inBuff.buff_kind;
                buff_type = inBuff.buff_type;
                if (inBuff.buff_effect == null)
                    buff_effect = null;
                else
                    buff_effect = new BuffEffect
                    {
                        time = inBuff.buff_effect.time,
                        value = inBuff.buff_effect.value,
                        shopitem_id = inBuff.buff_effect.shopitem_id,
                        toyplace = inBuff.buff_effect.toyplace
                    };
                IsCollected = false;
            }

            /// <summary>
            /// A missing effect counts as timed out.
            /// </summary>
            public bool IsTimeOut
            {
                get
                {
                    if (buff_effect == null)
                        return true;
                    return buff_effect.IsTimeOut;
                }
            }

            public bool IsCollected { get; set; }

            /// <summary>
            /// Every kind except UnlockActivity is collectable.
            /// </summary>
            public bool IsCollectable
            {
                get
                {
                    return buff_kind != (int) E_BuffKind.UnlockActivity;
                }
            }

            #endregion
        }

        public class BuffEffect
        {
            public string time;
            public int value;
            public int shopitem_id;
            public int toyplace;

            #region 仅限客户端

            public baseShopItem GetInfo()
            {
                return ManagerData.GameData.GetShopItem(shopitem_id);
            }

            public DateTime EndTime
            {
                get
                {
                    return DateTimeHelper.MsToDateTime(time);
                }
            }

            /// <summary>
            /// Goes negative once the end time has passed; the cast truncates toward zero, so 90.7
            /// seconds left gives 90.
            /// </summary>
            public int LeftSeconds
            {
                get
                {
                    return (int)(EndTime - DateTimeHelper.DateTimeNow).TotalSeconds;
                }
            }

            public string LeftTimeString
            {
                get { return DateTimeHelper.SecondsToTimeString(LeftSeconds); }
            }

            /// <summary>
            /// Uses &gt;=, so the effect is timed out at exactly its end time.
            /// </summary>
            public bool IsTimeOut
            {
                get
                {
                    return DateTimeHelper.DateTimeNow >= EndTime;
                }
            }
            #endregion
        }

        public class RequestBuffReward
        {
            // 0 是任务界面领取所有奖励
            // 2 是ToyCastle领取点击收集
            // 3 是点击ToyCastle的Crystal按钮
            // 4 是点击ToyCastle的Buff按钮
            public int flag;
            // 1 是收集
            // 2 是出去玩
            // 3 是两倍结束收集
            // 4 是给小水晶
            // 5 是给buff
            // 6 是领养宠物召回收集（之前小水晶那个）
            public int action;
            public int character_id;
            public int buff_type;
        }

        public class ResponseBuffReward
        {
            public int flag;
            public int action;
            public int crystal;
            public RewardData reward;	//奖励物
            public int character_id;
            public int character_friendship;
            public int buff_kind;
            public int buff_type;
        }
    }
}
