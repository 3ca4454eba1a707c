/*
 * Holds the PvP info response: opponents, score, tickets, rank, and two time strings parsed on
 * demand. The null-coalescing properties create and store a default object the first time a field
 * is missing, so callers get non-null values.
 */
using System;
using System.Collections.Generic;
using Util;

namespace ZalviMex
{
    namespace NetworkData
    {
        [Serializable]
        public class ResponsePvpInfo
        {
            public NetworkError error;
            public List<PvpOpponent> opp_list;	// 可以为null或0个
            public string opp_list_cd;	// 再次缔造对手的CD时间
            public ScoreObject score;
            public TicketData ticket;
            public string close_time; // 赛季结束时间
            public int rank;

            public ScoreObject Score { get { return score ?? (score = new ScoreObject()); } }
            public TicketData Ticket { get { return ticket ?? (ticket = new TicketData()); } }
            /// <summary>
            /// A score status of -2 marks a new season.
            /// </summary>
            public bool IsNewSeason { get { return Score.status == -2; } }
            public List<PvpOpponent> OpponentList { get { return opp_list ?? (opp_list = new List<PvpOpponent>()); } }
            public DateTime OpponentListCd { get { return DateTimeHelper.GetDateTime(opp_list_cd);} }
            public DateTime CloseTime { get { return DateTimeHelper.GetDateTime(close_time); } }

            /// <summary>
            /// Marks only the first opponent with a matching EnemyId; an unknown id does nothing.
            /// </summary>
            public void SetOpponentWon(string oppId)
            {
                PvpOpponent op = OpponentList.Find(x => x.EnemyId == oppId);
                if (op != null) op.Won = true;
            }

            /// <summary>
            /// True when every opponent is won, and also when the list is empty or null.
            /// </summary>
            public bool IsNoOpponent()
            {
                for (int i = 0; i < OpponentList.Count; ++i)
                    if (!OpponentList[i].Won) return false;

                return true;
            }
        }
    }

}
