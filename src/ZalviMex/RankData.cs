/*
 * Parses activity leaderboard JSON into RankData rows. SetData replaces the whole list from a
 * response, while Updata merges a later response into the existing list by rank. Each row reads
 * rank, score and player_name from the entry, and its character and equip fields from the entry's
 * nested info object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex
{
    namespace NetworkData
    {
        public class RankData
        {
            public int rank;
            public int score;
            public int character_id;
            public int character_level;
            public int equip_id;
            public int equip_level;
            public string playername = string.Empty;
        }

        public class ActivityRankData
        {
            public int rank_id;
            public List<RankData> rankdata_list;
            /// <summary>
            /// Always starts a new list, so a response with no list field, or an empty one, leaves
            /// the rankings empty.
            /// </summary>
            public void SetData(JSONObject inJson)
            {
                rankdata_list = new List<RankData>();

                if (!inJson.HasField("list"))
                {
                    return;
                }

                var j_info = inJson["list"];
                if (j_info.Count <= 0)
                {
                    return;
                }

                for (var i = 0; i < j_info.Count; i++)
                {
                    var info = new RankData();
                    info.character_id = j_info[i]["info"]["character_id"].IntNum;
                    info.character_level = j_info[i]["info"]["character_level"].IntNum;
                    info.equip_id = j_info[i]["info"]["equip_id"].IntNum;
                    info.equip_level = j_info[i]["info"]["equip_level"].IntNum;
                    info.rank = j_info[i]["rank"].IntNum;
                    info.playername= j_info[i]["player_name"].str;
                    info.score = j_info[i]["score"].IntNum;
                    rankdata_list.Add(info);
                }

            }

            /// <summary>
            /// Keeps existing rows and appends only ranks not yet present, so the first row seen
            /// for a rank wins. E.g. holding ranks 1 to 10 and receiving 9 to 15 adds 11 to 15.
            /// </summary>
            public void Updata(JSONObject inJson)
            {
                if (rankdata_list == null)
                {
                    rankdata_list = new List<RankData>();
                }

                var j_info = inJson["list"];
                if (j_info.Count <= 0)
                {
                    return;
                }

                for (var i = 0; i < j_info.Count; i++)
                {
                    RankData info = new RankData();
                    info.character_id = j_info[i]["info"]["character_id"].IntNum;
                    info.character_level = j_info[i]["info"]["character_level"].IntNum;
                    info.equip_id = j_info[i]["info"]["equip_id"].IntNum;
                    info.equip_level = j_info[i]["info"]["equip_level"].IntNum;
                    info.rank = j_info[i]["rank"].IntNum;
                    info.playername = j_info[i]["player_name"].str;
                    info.score = j_info[i]["score"].IntNum;

                    // Duplicate ranks within the same response are also skipped, because the
                    // earlier one has already been added.
                    if (rankdata_list.Find(x => x.rank == info.rank) == null)
                    {
                        rankdata_list.Add(info);
                    }

                }
            }
        }
    }
}
