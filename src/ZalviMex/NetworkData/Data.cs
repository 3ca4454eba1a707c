/*
 * Holds the data shapes exchanged with the server, mostly classes with public fields, many marked
 * Serializable, plus a few with logic. ActivityRec and ActivityRecords build a list of activity
 * records from a JSONObject array, keeping only entries whose id maps to a supported activity in
 * ManagerData.GameData. ActivityExchangeInfo keeps remaining exchange counts per activity, which
 * SetData replaces as a whole and ReduceAvaliableCount lowers locally. Other classes add small
 * helpers: lists created on first access, copies via MemberwiseClone, and date parsing through
 * Util.DateTimeHelper.
 */
using System;
using System.Collections.Generic;

namespace ZalviMex.NetworkData
{
    [Serializable]
    public class ResponsePlayerAvatar
    {
        public int leader;
        public int gender;
        public int avatar;
        public string platform_id;
    }

    [Serializable]
    public class SimpleCharacterInfo
    {
        public int character_id;
        public int character_level;
        public int character_mood;
    }

    [Serializable]
    public class SimpleEquipInfo
    {
        public int equip_id;
        public int equip_level;
    }

    [Serializable]
    public class RequestTimerReward
    {
        
    }

    public class ResponseTimerReward
    {
        public RewardData reward = null;
        public string last_time_reward;
    }

    [Serializable]
    public class PraiseData
    {
        public int game = 0;
        public int player = 0;

        /// <summary>
        /// Only player is consulted: Allow is true exactly when player equals 1.
        /// </summary>
        public bool Allow { get { return player == 1; } }
    }

    [Serializable]
    public class RequestPraise
    {
    }

    [Serializable]
    public class ResponsePraise
    {
        public PraiseData pipigood;
    }

    [Serializable]
    public class RequestChangeLeader
    {
        public int character_id;
    }

    [Serializable]
    public class ResponseChangeLeader
    {
        public int character_id;
    }

    // 活動資訊對應物件
    public class ActivityRec
    {
        public int Id;
        public int Value;
        /// <summary>
        /// True only when the constructor reaches its end, that is, when the id is above 0, known
        /// to game data and of a supported activity type.
        /// </summary>
        public bool Valid;
        public List<string> ExtraDatas = new List<string>();
        /// <summary>
        /// The matching game-data activity, which stays null when the id is 0 or less or unknown.
        /// </summary>
        public unitActivity Info { get; protected set; }

        /// <summary>
        /// Parsing stops early and leaves Valid false when the JSON is null, the id is 0 or less,
        /// GetActivity returns null, or the type is not listed below.
        /// </summary>
        public ActivityRec(JSONObject inJson)
        {
            if (inJson == null) return;
            Id = inJson.GetIntValue(0, "id");
            if (Id <= 0) return;
            Info = ManagerData.GameData.GetActivity(Id);
            if (Info == null) return;

            // All five listed types store the "record" value in Value; any other type returns
            // before Valid is set.
            switch (Info.ActivityType)
            {
                case ActivityType.FirstBuyBonus:       // 第一次購買的款項 (金額 , 次數)
                case ActivityType.FirstBuyDouble:      // 第一次購買翻倍的獎勵 (金額 , 次數)
                case ActivityType.AccumulationBuy:     // 累積購買 (金額 , 次數)                    
                    Value = inJson.GetIntValue(0, "record");
                    break;
                case ActivityType.ContinuousBuy:       // 連續購買 (金額 , 次數) 連買
                case ActivityType.Limited:             // 限時活動 (金額 , 結束時間)
                    Value = inJson.GetIntValue(0, "record");
                    break;
                default:
                    return;
            }

            Valid = true;
        }
    }


    /// <summary>
    /// Keeps the valid activity records with distinct ids that SetData builds from a JSON array.
    /// </summary>
    public class ActivityRecords
    {
        public List<ActivityRec> Datas = new List<ActivityRec>();

        public ActivityRecords()
        {
        }

        public void SetData(JSONObject inJson)
        {
            if (inJson == null) return;
            // Null input keeps the previous list; any other input replaces it entirely.
            Datas.Clear();
            for (int i = 0; i < inJson.Count; i++)
            {
                JSONObject info = inJson[i];
                ActivityRec rec = new ActivityRec(info);
                // The first record with a given id wins: ids 3, 5, 3 give records 3 and 5.
                if (rec.Valid && rec.Id != 0 && Datas.Exists((x) => { return x.Id == rec.Id; }) == false)
                {
                    Datas.Add(rec);
                }
            }

        }
    }


    /// <summary>
    /// Each entry is found by ActivityId, and its CountList holds one count per index.
    /// </summary>
    public class ActivityExchangeInfo
    {
        public List<ActivityAvaliable> Datas = new List<ActivityAvaliable>();

        public ActivityExchangeInfo()
        {

        }

        public int GetAvaliableCount(int inId, int inIdx)
        {
            int count = 0;
            // Looks up the first entry for the activity; an unknown activity, or an index at or
            // past the end of CountList, gives 0.
            ActivityAvaliable avaliable = Datas.Find((x) => { return x.ActivityId == inId; });

            if (avaliable != null && avaliable.CountList.Count > inIdx)
            {
                count = avaliable.CountList[inIdx];
            }

            return count;
        }


        /// <summary>
        /// Returns true for any known activity, including when inIdx is out of range and nothing is
        /// lowered; it returns false only for an unknown activity.
        /// </summary>
        public bool ReduceAvaliableCount(int inId, int inIdx)
        {
            ActivityAvaliable avaliable = Datas.Find((x) => { return x.ActivityId == inId; });

            if (avaliable != null)
            {
                if (avaliable.CountList.Count > inIdx)
                {
                    // The count is lowered by one with no floor, so a count of 0 becomes -1.
                    avaliable.CountList[inIdx] = avaliable.CountList[inIdx] - 1;
                }
                return true;
            }
            else
                return false;
        }

        public void SetData(List<ActivityAvaliable> inList)
        {
            // A null or empty list leaves the current data in place, so an empty response never
            // clears it.
            if (inList == null || inList.Count == 0) return;
            // The stored list is then replaced by a new list built from each item's Clone result,
            // not by the caller's list.
            Datas.Clear();
            //將所有都覆寫掉了
            Datas = inList.ConvertAll((x) => { return x.Clone(); });
        }
    }




    [Serializable]
    public class ResponseCrystalInfo
    {
        public int free;
        public int buy;
    }

    [Serializable]
    public class ResponsePictureCode
    {
        public int avatar;
    }

    [Serializable]
    public class ResponseExchange
    {
        public RewardData reward = null;
    }

    public class RequestPveData
    {
        public int battle_id;        // 戰鬥ID
        public int battle_type;      // 戰鬥種類
        public int event_id;          // 活動ID
        public int team_id;           // 隊伍ID
        public string friend_id;      // 助戰對象
    }

    // for PVP Top
    [Serializable]
    public class PvpRankData
    {
        public int rank;                        // rank
        public int score;                       // score
        public string name;                     // player name
        public List<int> characters;            // 玩家前3隻英雄ID
        /// <summary>
        /// The list is created on first access and stored, so readers never see null.
        /// </summary>
        public List<int> AvatarList { get { return characters ?? (characters = new List<int>()); } }
    }

    [Serializable]
    public class ResponseTopData
    {
        public NetworkError error;
        public List<PvpRankData> pvp_top;       // 排行榜前20
        public int rank;                        // 當前玩家排名
        public int top_size;                    // 總人數

        public int PlayerNowRank { get { return rank; } }
        public int TotalCount { get { return top_size; } }
        /// <summary>
        /// Same creation on first access as AvatarList.
        /// </summary>
        public List<PvpRankData> TopList { get { return pvp_top ?? (pvp_top = new List<PvpRankData>()); } }
    }

    // for PVP Refresh
    [Serializable]
    public class ResponseRefreshOpponent
    {
        public NetworkError error;
        public List<PvpOpponent> opp_list;      // 對手名單
        public string opp_list_cd;              // 再次請求對戰列表的時間
        public int crystal;                     // 請求對戰對手消耗數
        public ScoreObject score;               // 分數
    }

    // for PVP Battle
    [Serializable]
    public class ResponseStartPvp
    {
        public NetworkError error;
        public TicketData ticket;
        public ScoreObject score;           // 分數
        public int rank;                    // 當前玩家排名
        public JSONObject connectResult;
    }

    [Serializable]
    public class ScoreObject
    {
        public int score;                   // 分數
        public int battle_count;            // 總出擊次數
        public int victory;                 // 總勝利次數
        public int streak;                  // 連勝次數
        public int status;                  // 狀態
        public int bef_score;               // 戰前分數
        public int bef_rank;                // 戰前排名

        /// <summary>
        /// All fields are ints, so the memberwise copy shares nothing with the original.
        /// </summary>
        public ScoreObject Clone() { return MemberwiseClone() as ScoreObject; }
    }

    // for Raid
    public class RaidPlayerData
    {
        public string Name;
        public string PlayerId;
        public int BattleCount;
        public int Points;
    }

    [Serializable]
    public class RaidBattleData
    {
        public string UUID;                 // 密語UUID
        public int RaidEventId;             // event
        public int RaidBossId;              // boss
        public int BossLevel;
        public int NowHp;                   // Boss 剩餘 健康值
        public string EndTimeString;
        public List<RaidPlayerData> Players;   // 參與者與貢獻度

        /// <summary>
        /// Turns EndTimeString into a DateTime through Util.DateTimeHelper, and GetLeftSeconds
        /// builds on it.
        /// </summary>
        public DateTime GetEndTime() { return Util.DateTimeHelper.GetDateTime(EndTimeString); }
        /// <summary>
        /// Seconds until the end time, negative once it has passed; an end 90.7 s ahead gives 90
        /// because the cast truncates.
        /// </summary>
        public int GetLeftSeconds() { return (int)(GetEndTime() - Util.DateTimeHelper.DateTimeNow).TotalSeconds; }
        /// <summary>
        /// Sorts descending by Points, so 30, 10, 20 become 30, 20, 10; List.Sort is not stable, so
        /// entries with equal points may change order.
        /// </summary>
        public void SortPlayersByPoints() { Players.Sort((x, y) => { return y.Points.CompareTo(x.Points); }); }
    }

    [Serializable]
    public class ShopItemData
    {
        public int shopitem_id = 0;
        public string shopitem_uuid;
        public int shopitem_count = 0;
        public int CountDiff { get; set; }
    }

    /// <summary>
    /// 商店道具使用需求
    /// </summary>
    [Serializable]
    public class RequestShopItemUse
    {
        public int id = 0;              //道具ID
        public int character_id = 0;    //使用玩家塞角色
        public int toyplace = 0;        //第幾個拍立得塞入角色
    }

    /// <summary>
    /// 商店道具使用返回
    /// </summary>
    [Serializable]
    public class ResponseShoptItemUse
    {
        public NetworkError error;
        public List<Take> take;                                         //返回道具所屬角色
        public AwardBuffData character_buff;                            //獲取角色BUFF
        public BuffData buff;                                           //獲取Buff資料
        public int character_id;                                        //角色ID
    }

    [Serializable]
    public class ShopRecord
    {
        public int id;                      // 物件表 id 欄位
        public int count;                   // 購買數量
        public string time = "0";           // 有效時間

        /// <summary>
        /// Parses the time string through Util.DateTimeHelper; the field defaults to "0".
        /// </summary>
        public DateTime GetRefreshTime() { return Util.DateTimeHelper.GetDateTime(time); }
    }

    public class ReqeustShopBuy
    {
        public int id;                      // 物件表 id 欄位
    }

    public class ResponseShopBuy
    {
        public TicketData ticket = null;
        public RewardData reward;
        public ShopRecord record = null;
    }

    #region Ticket

    [Serializable]
    public class TicketData
    {
        public const string TicketKey = "ticket";
        public int ticket_id = 0;           // 票券ID 
        public int ticket_count = 0;        // 票券數量
        public int buy_count = 0;           // 購入次數
        public string cd_finish;            // 下次可以回復的時間
        public string last_time;            // 上次操作的時間

        /// <summary>
        /// The fields are ints and strings, so the copy holds the same values without shared
        /// mutable state.
        /// </summary>
        public TicketData Clone() { return MemberwiseClone() as TicketData; }
    }



    // 買票
    [Serializable]
    public class ResponseBuyTicket
    {
        public NetworkError error;
        public TicketData ticket;
        public RewardData cost = null;
    }

    public class RequestUseTicket
    {
        public int id;
    }

    public class ResponseUseTicket
    {
        public TicketData ticket;
        public RewardData reward = null;
    }
    #endregion

    // 教學

    public class RequestSaveTutorial
    {
        public int main;
    }

    public class ResponseSaveTutorial
    {
        public bool Result;
    }
}
