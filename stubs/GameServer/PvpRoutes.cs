// Stands in for the game server's PvP answers: the opponents (other players on this server), refreshing them, matches and their results, the score ranking and the PvP team.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The ticket a PvP match costs (Ticket table), and how many a player has at the first visit.</summary>
        public const int PvpTicketId = 2;
        /// <summary>How many opponents a list offers, and how long until a free new list.</summary>
        public const int PvpOpponentCount = 3;
        public static readonly TimeSpan PvpListWait = TimeSpan.FromHours(1);
        /// <summary>Crystals a new list costs before then, the score a win gives, the ranking's page size.</summary>
        public const int PvpRefreshPrice = 10;
        public const int PvpWinScore = 20;
        public const int PvpTopPage = 20;
        /// <summary>When the season closes: the first day of next month (UTC).</summary>
        static DateTime SeasonClose(DateTime inNow) { return new DateTime(inNow.Year, inNow.Month, 1).AddMonths(1); }

        readonly HashSet<string> pvpJoined = new HashSet<string>();

        void AddPvpRoutes()
        {
            Route("pvp/getinfo", PvpInfo);
            Route("pvp/rebattlelist", PvpRefresh);
            Route("pvp/startbattle", PvpStart);
            Route("pvp/reportbattle", PvpReport);
            Route("pvp/top", PvpTop);
            Route("pvp/teamup", PvpTeamUp);
        }

        /// <summary>The player's PvP record as ScoreObject, and its place in the ranking (1 the highest score).</summary>
        JsonObject PvpScore(Player inPlayer)
        {
            return new JsonObject
            {
                ["score"] = inPlayer.PvpScore,
                ["battle_count"] = inPlayer.PvpBattles,
                ["victory"] = inPlayer.PvpWins,
                ["streak"] = inPlayer.PvpStreak,
                ["status"] = 0,
                ["bef_score"] = inPlayer.PvpScoreBefore,
                ["bef_rank"] = inPlayer.PvpRankBefore,
            };
        }

        int PvpRank(Player inPlayer)
        {
            int rank = 1;
            foreach (Player other in State.Players())
            {
                if (other != inPlayer && other.PvpScore > inPlayer.PvpScore)
                    rank++;
            }
            return rank;
        }

        JsonObject PvpTicket(Player inPlayer)
        {
            return new JsonObject { ["ticket_id"] = PvpTicketId, ["ticket_count"] = inPlayer.Holds(OwnerKind.Ticket, PvpTicketId) };
        }

        /// <summary>
        /// Up to PvpOpponentCount other players whose PvP team holds a character, those nearest in
        /// score first.
        /// </summary>
        void PickOpponents(Player inPlayer, DateTime inNow)
        {
            List<Player> others = new List<Player>();
            foreach (Player other in State.Players())
            {
                if (other != inPlayer && Array.Exists(other.PvpTeam, x => other.Character(x) != null))
                    others.Add(other);
            }
            others.Sort((a, b) => Math.Abs(a.PvpScore - inPlayer.PvpScore).CompareTo(Math.Abs(b.PvpScore - inPlayer.PvpScore)));
            inPlayer.PvpOpponents.Clear();
            inPlayer.PvpBeaten.Clear();
            for (int i = 0; i < others.Count && i < PvpOpponentCount; i++)
                inPlayer.PvpOpponents.Add(others[i].PlayerId);
            inPlayer.PvpListTime = inNow + PvpListWait;
        }

        /// <summary>One opponent as PvpOpponent reads it: its id and name, beaten or not, its PvP team as one wave of baseEnemy (level and equipment of its characters) and its leader.</summary>
        JsonArray OpponentsJson(Player inPlayer)
        {
            JsonArray list = new JsonArray();
            foreach (string id in inPlayer.PvpOpponents)
            {
                Player other = State.FindPlayer(id);
                if (other == null)
                    continue;
                JsonArray team = new JsonArray();
                foreach (int characterId in other.PvpTeam)
                {
                    OwnedCharacter character = other.Character(characterId);
                    if (character == null)
                        continue;
                    OwnedEquip equip = other.Equip(character.Equip);
                    team.Add(new JsonObject
                    {
                        ["ID"] = character.Id,
                        ["Level"] = character.Level,
                        ["GrowClass"] = Tables.Int(Tables.Row("Characters", character.Id), "GrowClass"),
                        ["AIMold"] = 0,
                        ["Equip"] = equip == null ? 0 : equip.Id,
                        ["CharScale"] = 1,
                        ["EquipLevel"] = equip == null ? 1 : equip.Level,
                        ["SkillLv"] = new JsonArray(Array.ConvertAll(character.RankSkill, x => (JsonNode)x)),
                    });
                }
                int leader = Math.Clamp(other.PvpLeader, 0, Math.Max(0, team.Count - 1));
                list.Add(new JsonObject
                {
                    ["EnemyId"] = other.PlayerId,
                    ["Name"] = other.Name,
                    ["IsFriendshipGame"] = false,
                    ["Won"] = inPlayer.PvpBeaten.Contains(other.PlayerId),
                    ["Team"] = team,
                    ["Leader"] = leader,
                    ["AlbumList"] = new JsonArray(),
                });
            }
            return list;
        }

        /// <summary>
        /// PvpPreparePanel.AfterOpen -> ConnectPvp.RequestPvpInfo: at the first visit the player gets
        /// PvpStartTicket tickets and a list of opponents. Answers opp_list, opp_list_cd, score,
        /// ticket, close_time and rank.
        /// </summary>
        JsonObject PvpInfo(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            if (pvpJoined.Add(player.PlayerId))
                player.Change(OwnerKind.Ticket, PvpTicketId, Player.PvpStartTicket);
            if (player.PvpOpponents.Count == 0)
                PickOpponents(player, now);
            return new JsonObject
            {
                ["opp_list"] = OpponentsJson(player),
                ["opp_list_cd"] = Time(player.PvpListTime),
                ["score"] = PvpScore(player),
                ["ticket"] = PvpTicket(player),
                ["close_time"] = Time(SeasonClose(now)),
                ["rank"] = PvpRank(player),
            };
        }

        /// <summary>
        /// PvpPreparePanel.OnButtonRefreshOpponentClicked {action: 0 free, 1 paid}: a new list; free
        /// once opp_list_cd has passed, otherwise for PvpRefreshPrice crystals. 1001 for a free list
        /// asked too early or too few crystals. Answers opp_list, opp_list_cd, crystal and score.
        /// </summary>
        JsonObject PvpRefresh(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            if (Int(inRequest.Body, "action") == 0)
            {
                if (now < player.PvpListTime)
                    throw new ServerError(ErrorCode.BadRequest, "the free new list is not ready yet");
            }
            else
            {
                if (player.Crystal < PvpRefreshPrice)
                    throw new ServerError(ErrorCode.BadRequest, "too few crystals for a new list");
                player.Change(OwnerKind.Crystal, 0, -PvpRefreshPrice);
            }
            PickOpponents(player, now);
            return new JsonObject
            {
                ["opp_list"] = OpponentsJson(player),
                ["opp_list_cd"] = Time(player.PvpListTime),
                ["crystal"] = player.Crystal,
                ["score"] = PvpScore(player),
            };
        }

        /// <summary>
        /// PvpPreparePanel.OnOpponentClicked {id, IsFriendshipGame}: a match with an opponent of
        /// the list not beaten yet, for one PvP ticket. It counts as lost until pvp/reportbattle
        /// reports the win. 1001 for another opponent or no ticket. Answers ticket, score and rank.
        /// </summary>
        JsonObject PvpStart(Request inRequest)
        {
            Player player = Me(inRequest);
            string id = Str(inRequest.Body, "id");
            if (!player.PvpOpponents.Contains(id) || player.PvpBeaten.Contains(id))
                throw new ServerError(ErrorCode.BadRequest, "not an opponent of the list");
            if (player.Holds(OwnerKind.Ticket, PvpTicketId) <= 0)
                throw new ServerError(ErrorCode.BadRequest, "no PvP ticket");
            player.Change(OwnerKind.Ticket, PvpTicketId, -1);
            player.PvpScoreBefore = player.PvpScore;
            player.PvpRankBefore = PvpRank(player);
            player.PvpBattles++;
            player.PvpStreak = 0;
            player.Battle = new BattleRun { Opponent = id };
            return new JsonObject { ["ticket"] = PvpTicket(player), ["score"] = PvpScore(player), ["rank"] = PvpRank(player) };
        }

        /// <summary>
        /// PvpBattleState (ConnectPvp.RequestEndPvp) {IsVictory}: the match under way is won:
        /// PvpWinScore is added, the opponent is beaten. 1001 without a match. Answers ticket,
        /// score and rank.
        /// </summary>
        JsonObject PvpReport(Request inRequest)
        {
            Player player = Me(inRequest);
            if (player.Battle == null || player.Battle.Opponent.Length == 0)
                throw new ServerError(ErrorCode.BadRequest, "no PvP match under way");
            string opponent = player.Battle.Opponent;
            player.Battle = null;
            if (inRequest.Body["IsVictory"] is JsonValue won && won.TryGetValue(out bool victory) && victory)
            {
                player.PvpScore += PvpWinScore;
                player.PvpWins++;
                player.PvpStreak++;
                player.PvpBeaten.Add(opponent);
            }
            return new JsonObject { ["ticket"] = PvpTicket(player), ["score"] = PvpScore(player), ["rank"] = PvpRank(player) };
        }

        /// <summary>
        /// ConnectPvp.RequestRankboard {page (from 0)}: PvpTopPage players of that page by score
        /// (rank, score, name, the first three characters of the PvP team), the player's rank and how
        /// many players there are.
        /// </summary>
        JsonObject PvpTop(Request inRequest)
        {
            Player player = Me(inRequest);
            List<Player> players = new List<Player>(State.Players());
            players.Sort((a, b) => b.PvpScore.CompareTo(a.PvpScore));
            int page = Math.Max(0, Int(inRequest.Body, "page"));
            JsonArray top = new JsonArray();
            for (int i = page * PvpTopPage; i < players.Count && i < (page + 1) * PvpTopPage; i++)
            {
                JsonArray characters = new JsonArray();
                foreach (int id in players[i].PvpTeam)
                {
                    if (id > 0 && characters.Count < 3)
                        characters.Add(id);
                }
                top.Add(new JsonObject { ["rank"] = PvpRank(players[i]), ["score"] = players[i].PvpScore, ["name"] = players[i].Name, ["characters"] = characters });
            }
            return new JsonObject { ["pvp_top"] = top, ["rank"] = PvpRank(player), ["top_size"] = players.Count };
        }

        /// <summary>
        /// CharacterInfoPanel (ConnectPvp.RequestSavePvpTeam) {teams: TeamsData}: the PvP team is
        /// the current team of those sent; characters the player does not own are left out. 1001
        /// for a team with none. Answers the teams kept.
        /// </summary>
        JsonObject PvpTeamUp(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject teams = inRequest.Body["teams"] as JsonObject ?? new JsonObject();
            JsonArray list = teams["battle_teams"] as JsonArray ?? new JsonArray();
            int index = Int(teams, "team_index");
            JsonObject team = index >= 0 && index < list.Count ? list[index] as JsonObject : null;
            List<int> members = team == null ? new List<int>() : Tables.Ints(team, "members");
            if (!members.Exists(x => player.Character(x) != null))
                throw new ServerError(ErrorCode.BadRequest, "a PvP team needs a character");
            for (int i = 0; i < player.PvpTeam.Length; i++)
                player.PvpTeam[i] = i < members.Count && player.Character(members[i]) != null ? members[i] : 0;
            player.PvpLeader = Math.Clamp(Int(team, "leader"), 0, player.PvpTeam.Length - 1);
            return new JsonObject { ["teams"] = player.PvpTeamsJson() };
        }
    }
}
