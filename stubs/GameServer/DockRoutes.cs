// Stands in for the game server's answers to the home screen's dock (DockPanel.AfterOpen, RefreshGuildTips): achievement flags, despatch missions, friend lists and invitations, the player's guild.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Info_Friends "action" (ConnectFriend.GetFriend): 0 my friends, 1 invitations received, 2 players to invite.</summary>
        public const int FriendsMine = 0;
        public const int FriendsInvites = 1;
        public const int FriendsSearch = 2;
        /// <summary>The most players that one search (action 2) offers.</summary>
        public const int FriendSearchCount = 10;

        void AddDockRoutes()
        {
            Route("Info/Info_Flags_Achievement", AchievementFlags);
            Route("Despatch/Despatch_Get", GetDespatch);
            Route("Info/Info_Friends", GetFriends);
            Route("guild/getMyguild", GetMyGuild);
        }

        /// <summary>SaveFlags.RefreshAchiFlags -> ConnectInfo.GetFlagsAchievement: "list" {id, count, status} per achievement of the player.</summary>
        JsonObject AchievementFlags(Request inRequest)
        {
            Player player = Me(inRequest);
            player.ResetDailyAchievements(DateTime.UtcNow);
            return new JsonObject { ["list"] = player.AchievementsJson() };
        }

        /// <summary>DespatchPanel.GetDespatchData -> ConnectDespatch.GetDespatch: "list" of the player's despatch missions (unitDespatch.SetData; dealt from the Despatch rows up to DespatchCount), the relists today (re_count) and skips (skip_count) used.</summary>
        JsonObject GetDespatch(Request inRequest)
        {
            Player player = Me(inRequest);
            player.ResetDespatchCounts(DateTime.UtcNow);
            player.DealDespatches(random);
            JsonArray list = new JsonArray();
            foreach (DespatchMission despatch in player.Despatches)
                list.Add(despatch.ToJson());
            return new JsonObject
            {
                ["list"] = list,
                ["re_count"] = player.DespatchReCount,
                ["skip_count"] = player.DespatchSkipCount,
            };
        }

        /// <summary>
        /// ConnectFriend.GetFriend {action}: "list" of friend rows (Player.FriendJson). Action 0 the
        /// player's friends, 1 the players who asked to be friends (DockPanel.GetInviteFriend, the
        /// dock's invitation badge), 2 players to invite: the most recently signed-in others who are
        /// neither friends nor asked, up to FriendSearchCount. Another action is refused (1001).
        /// </summary>
        JsonObject GetFriends(Request inRequest)
        {
            Player player = Me(inRequest);
            int action = Int(inRequest.Body, "action", -1);
            List<Player> players = new List<Player>();
            switch (action)
            {
                case FriendsMine:
                    players = KnownPlayers(player.Friends);
                    break;
                case FriendsInvites:
                    players = KnownPlayers(player.FriendAsks);
                    break;
                case FriendsSearch:
                    foreach (Player other in State.Players())
                    {
                        if (other != player && !player.Friends.Contains(other.PlayerId) && !player.FriendAsks.Contains(other.PlayerId))
                            players.Add(other);
                    }
                    players.Sort((a, b) => b.LastLogin.CompareTo(a.LastLogin));
                    if (players.Count > FriendSearchCount)
                        players.RemoveRange(FriendSearchCount, players.Count - FriendSearchCount);
                    break;
                default:
                    throw new ServerError(ErrorCode.BadRequest, "unknown friends action " + action);
            }

            JsonArray list = new JsonArray();
            foreach (Player other in players)
                list.Add(action == FriendsMine ? other.FriendJson(player) : other.FriendJson());
            return new JsonObject { ["list"] = list };
        }

        /// <summary>The players of these ids that exist, in order.</summary>
        List<Player> KnownPlayers(List<string> inPlayerIds)
        {
            List<Player> players = new List<Player>();
            foreach (string id in inPlayerIds)
            {
                Player other = State.FindPlayer(id);
                if (other != null)
                    players.Add(other);
            }
            return players;
        }

        /// <summary>
        /// GuildHelper.RequestMyGuild -> ConnectGuild.RequestMyGuild (JsonUtility ResponseMyGuild):
        /// "guild" (GuildNetworkData; always sent, the client reads it without a check; cute_id 0
        /// means no guild), member_lv (eGuildMemberClass, 0 without a guild), register_guild (the
        /// guild the player asked to join), re_reward_time, re_product_time (the player's, empty
        /// without a guild), register_tips (an officer's guild has players asking to join),
        /// best_memeber (the newest member's name).
        /// </summary>
        JsonObject GetMyGuild(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = player.Guild;
            JsonObject reply = new JsonObject
            {
                ["guild"] = GuildJson(guild),
                ["member_lv"] = guild == null ? 0 : player.GuildRank,
                ["re_reward_time"] = guild == null ? string.Empty : Time(player.GuildRewardTime),
                ["re_product_time"] = guild == null ? string.Empty : Time(player.GuildProductTime),
                ["register_tips"] = guild != null && player.GuildRank >= GuildViceLeader && guild.Applicants.Count > 0,
                ["best_memeber"] = guild == null || guild.Members.Count == 0 ? string.Empty : guild.Members[guild.Members.Count - 1].Name,
            };
            if (guild == null && player.GuildApply != null)
                reply["register_guild"] = GuildJson(player.GuildApply);
            return reply;
        }
    }
}
