// Stands in for the game server's record of a player's teams, pets, equipment and mixing: team leaders, learnt mixes and pet interactions, with the rules the team, equipment and mix requests share.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>The leader of each battle team: a slot index into its members.</summary>
        public readonly int[] TeamLeaders = new int[3];
        /// <summary>The mixes learnt (Mix table id) and the level of each.</summary>
        public readonly SortedDictionary<int, int> MixTables = new SortedDictionary<int, int>();
        /// <summary>How many pet walks, feeds and awards (EInteractiveAction) were done on InteractiveDay.</summary>
        public readonly Dictionary<int, int> Interactions = new Dictionary<int, int>();
        public DateTime InteractiveDay;

        /// <summary>The learnt mixes as the client's mix-table flags read them: {flags_mixtable_id, lv} each.</summary>
        public JsonArray MixTablesJson()
        {
            JsonArray list = new JsonArray();
            foreach (KeyValuePair<int, int> mix in MixTables)
                list.Add(new JsonObject { ["flags_mixtable_id"] = mix.Key, ["lv"] = mix.Value });
            return list;
        }

        /// <summary>The battle teams with each one's leader slot (TeamsData).</summary>
        public JsonObject TeamsWithLeadersJson()
        {
            JsonObject teams = TeamsJson();
            JsonArray list = (JsonArray)teams["battle_teams"];
            for (int i = 0; i < list.Count && i < TeamLeaders.Length; i++)
                list[i]["leader"] = TeamLeaders[i];
            return teams;
        }

        /// <summary>Takes inCount of a material, item or fragment and returns the client's take (or destroy) entry {kind, id, uuid, surplusNum} (what is left).</summary>
        public JsonObject Take(int inKind, int inId, int inCount)
        {
            Change(inKind, inId, -inCount);
            return new JsonObject { ["kind"] = inKind, ["id"] = inId, ["uuid"] = string.Empty, ["surplusNum"] = Holds(inKind, inId) };
        }

        /// <summary>Whether the player holds each [kind, id, count] of a table's cost list (GiftKind, GiftID, GiftCount).</summary>
        public bool HoldsAll(JsonArray inCosts)
        {
            foreach (JsonNode node in inCosts ?? new JsonArray())
            {
                JsonObject cost = node as JsonObject;
                if (cost != null && Holds(Tables.Int(cost, "GiftKind"), Tables.Int(cost, "GiftID")) < Tables.Int(cost, "GiftCount"))
                    return false;
            }
            return true;
        }

        partial void SaveTeam(JsonObject inSave, DateTime inNow)
        {
            inSave["teams"] = TeamsWithLeadersJson();
            inSave["flags"]["mixtable"] = MixTablesJson();
        }
    }
}
