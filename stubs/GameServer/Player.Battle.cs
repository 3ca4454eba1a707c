// Stands in for the battle part of a player's record: the stars won per battle, the battle under way, sweeps, star rewards taken, battle items, and the PvP score and team.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The stars won in one battle at one difficulty (the client's BattleFlag).</summary>
    public class BattleStars
    {
        public int BattleId;
        public int Difficulty;
        public readonly bool[] Stars = new bool[3];

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["id"] = BattleId,
                ["difficulty"] = Difficulty,
                ["star"] = new JsonArray(Stars[0] ? 1 : 0, Stars[1] ? 1 : 0, Stars[2] ? 1 : 0),
            };
        }
    }

    /// <summary>The battle under way between Battle_NewBegin and Battle_End: what was started, the drops it will give, and the last wave saved.</summary>
    public class BattleRun
    {
        public int EventId;
        public int BattleId;
        public int Difficulty;
        public string FriendId = string.Empty;
        /// <summary>The gifts the battle drops, [kind, id, count] each.</summary>
        public readonly List<int[]> Drops = new List<int[]>();
        public int Wave;
        public int Round;
        public int DropCount;
        /// <summary>A PvP match: the opponent's player id (empty for a story battle).</summary>
        public string Opponent = string.Empty;

        /// <summary>As NewBattleCache.NewBattleBeginCache and SetCache read it: the sign-in "state" (0: a battle to resume).</summary>
        public JsonObject ToJson()
        {
            JsonArray drops = new JsonArray();
            foreach (int[] drop in Drops)
                drops.Add(new JsonObject { ["GiftKind"] = drop[0], ["GiftID"] = drop[1], ["GiftCount"] = drop[2], ["GiftChances"] = 100, ["GiftQuality"] = 1 });
            return new JsonObject
            {
                ["state"] = 0,
                ["event_id"] = EventId,
                ["battle_id"] = BattleId,
                ["difficulty"] = Difficulty,
                ["friend_id"] = FriendId,
                ["drop"] = drops,
                ["wave"] = Wave,
                ["round"] = Round,
                ["drop_count"] = DropCount,
            };
        }
    }

    public partial class Player
    {
        /// <summary>PvP: the score a new team starts with, and the PvP tickets of its first visit.</summary>
        public const int PvpStartScore = 1000;
        public const int PvpStartTicket = 5;

        /// <summary>The stars won, one entry per battle and difficulty fought and won.</summary>
        public readonly List<BattleStars> BattleFlags = new List<BattleStars>();
        /// <summary>Null when no battle is under way.</summary>
        public BattleRun Battle;
        /// <summary>The lottery boxes of the last battle won, [kind, id, count, chance] each, not opened yet (Battle_Lottery opens the first).</summary>
        public readonly List<int[]> Lottery = new List<int[]>();
        /// <summary>Sweeps left; when none are left, SweepTime is when they come back.</summary>
        public int SweepCount = -1;
        public DateTime SweepTime;
        /// <summary>The NewStarReward rows taken, per difficulty ([id, difficulty] each).</summary>
        public readonly List<int[]> StarRewardsTaken = new List<int[]>();
        /// <summary>The item ids in the five battle item slots ("" empty), and the supply refills bought.</summary>
        public readonly string[] UsingItems = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        public int SupplyCount;

        public int PvpScore = PvpStartScore;
        /// <summary>Matches started and won, wins in a row, and the score and rank before the last match.</summary>
        public int PvpBattles;
        public int PvpWins;
        public int PvpStreak;
        public int PvpScoreBefore;
        public int PvpRankBefore;
        /// <summary>The PvP team (character ids, 0 empty) and its leader's place.</summary>
        public readonly int[] PvpTeam = { StartCharacter, 0, 0, 0 };
        public int PvpLeader;
        /// <summary>The opponents offered, and when they may be refreshed for free.</summary>
        public readonly List<string> PvpOpponents = new List<string>();
        public readonly List<string> PvpBeaten = new List<string>();
        public DateTime PvpListTime;

        /// <summary>The stars of a battle at a difficulty; null when it was never won.</summary>
        public BattleStars Stars(int inBattleId, int inDifficulty)
        {
            return BattleFlags.Find(x => x.BattleId == inBattleId && x.Difficulty == inDifficulty);
        }

        /// <summary>Sweeps left now: a player who used them all gets FastClearance again once SweepTime is past.</summary>
        public int SweepsLeft(DateTime inNow)
        {
            if (SweepCount < 0 || (SweepCount == 0 && inNow >= SweepTime))
                SweepCount = Tables.Parameter("FastClearance", 3);
            return SweepCount;
        }

        /// <summary>The PvP team as the client's TeamsData reads it: three teams, the PvP team the current (first) one, the others empty.</summary>
        public JsonObject PvpTeamsJson()
        {
            JsonArray teams = new JsonArray(new JsonObject { ["leader"] = PvpLeader, ["members"] = new JsonArray(Array.ConvertAll(PvpTeam, x => (JsonNode)x)) });
            for (int i = 1; i < Teams.Length; i++)
                teams.Add(new JsonObject { ["leader"] = 0, ["members"] = new JsonArray(0, 0, 0, 0) });
            return new JsonObject { ["team_index"] = 0, ["battle_teams"] = teams };
        }

        partial void SaveBattle(JsonObject inSave, DateTime inNow)
        {
            JsonArray flags = new JsonArray();
            foreach (BattleStars flag in BattleFlags)
                flags.Add(flag.ToJson());
            inSave["flags"]["battle"] = flags;
            JsonObject info = (JsonObject)inSave["playerinfo"];
            info["battle_sweep_count"] = SweepsLeft(inNow);
            info["battle_sweep_time"] = Time(SweepTime);
            JsonArray starRewards = new JsonArray();
            for (int difficulty = 0; difficulty < 3; difficulty++)
                starRewards.Add(new JsonArray(StarRewardsTaken.FindAll(x => x[1] == difficulty).ConvertAll(x => (JsonNode)x[0]).ToArray()));
            info["new_star_reward"] = starRewards;
            inSave["useitems"] = new JsonArray(Array.ConvertAll(UsingItems, x => (JsonNode)x));
            inSave["pvp_teams"] = PvpTeamsJson();
            if (Battle != null && Battle.Opponent.Length == 0)
                inSave["state"] = Battle.ToJson();
        }
    }
}
