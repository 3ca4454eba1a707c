// Stands in for the game server's answers on the way into the home screen and on it: biscuits, badges, map lotteries, map sync, visiting friends, news ticker, world chat, tutorial save, crystals.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The most chat lines one getWorldChat answers.</summary>
        public const int ChatPage = 30;

        void AddHomeRoutes()
        {
            Route("Info/Info_CheckBiscuit", CheckBiscuit);
            Route("Info/Info_NotifyTips", NotifyTips);
            Route("Info/Info_CheckLotteryAmount", CheckLotteryAmount);
            Route("SyncMapInfo/Info_SyncEnterMap", SyncEnterMap);
            Route("Friend/Friend_WhoComing", WhoComing);
            Route("info/systemMsg", SystemMessages);
            Route("chat/getWorldChat", GetWorldChat);
            Route("chat/worldChat", SendWorldChat);
            Route("revision/teaching", SaveTutorial);
            Route("info/crystalInfo", CrystalInfo);
        }

        /// <summary>ManagerMain.CheckBicket: the biscuits after the refill, when the next comes back, the server time.</summary>
        JsonObject CheckBiscuit(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            player.RefillBiscuits(now);
            return new JsonObject
            {
                ["server_time"] = Time(now),
                ["biscuit"] = player.Biscuit,
                ["biscuit_time"] = Time(player.NextBiscuit(now)),
            };
        }

        /// <summary>
        /// ManagerMain.CheckNotifyTips -> DockPanel's badges: "counter" {function name: count}
        /// (unitPlayer.NotifyTips): friend_ask, the friend requests (&gt; 0 makes the dock fetch
        /// the invitations); mail, the mails held; achievement, the achievements done and not
        /// yet claimed.
        /// </summary>
        JsonObject NotifyTips(Request inRequest)
        {
            Player player = Me(inRequest);
            return new JsonObject
            {
                ["counter"] = new JsonObject
                {
                    ["friend_ask"] = player.FriendAsks.Count,
                    ["mail"] = player.Mails.Count,
                    ["achievement"] = player.Achievements.FindAll(x => x.Status == 1).Count,
                },
            };
        }

        /// <summary>ManagerMain.CheckMapEventLottery: the lotteries of today per map, and when they are counted again (next midnight UTC).</summary>
        JsonObject CheckLotteryAmount(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            player.ResetLotteries(now);
            return new JsonObject
            {
                ["server_time"] = Time(now),
                ["re_time"] = Time(now.Date.AddDays(1)),
                ["map_info"] = player.MapInfoJson(),
            };
        }

        /// <summary>
        /// ConnectSyncEnterMap.SyncMapInfo {id}: the player enters the map (a numeric id), which
        /// becomes the map the game resumes on; an empty id (MainGameEntry.SetDefaultMap) asks
        /// for that map. Answers the id and, for a numeric one, the map's lotteries used/chance
        /// today (the client reads them only then).
        /// </summary>
        JsonObject SyncEnterMap(Request inRequest)
        {
            Player player = Me(inRequest);
            player.ResetLotteries(DateTime.UtcNow);
            string id = Str(inRequest.Body, "id").Trim();
            int mapId;
            if (id.Length == 0)
                id = player.DefaultMap;
            else if (int.TryParse(id, out mapId))
                player.DefaultMap = id;

            JsonObject reply = new JsonObject { ["id"] = id };
            if (int.TryParse(id, out mapId))
            {
                if (!player.LotteryUsed.ContainsKey(mapId))
                    player.LotteryUsed[mapId] = 0;
                reply["used"] = player.LotteriesUsed(mapId);
                reply["chance"] = Player.LotteryChancePerMap;
            }
            return reply;
        }

        /// <summary>
        /// MainGameBasePanel.GetWhoComing: "visit" names today's visiting friend {id, flag, leader,
        /// name, cosplay} (one of the player's friends, by the day), an empty object when the
        /// player has no friends. flag: 0 on the visit's first answer of the day, then 1; cosplay:
        /// the outfit the visitor's leader wears.
        /// </summary>
        JsonObject WhoComing(Request inRequest)
        {
            Player player = Me(inRequest);
            player.ResetSocialDay(DateTime.UtcNow);
            JsonObject visit = new JsonObject();
            List<Player> friends = new List<Player>();
            foreach (string friendId in player.Friends)
            {
                Player friend = State.FindPlayer(friendId);
                if (friend != null)
                    friends.Add(friend);
            }
            if (friends.Count > 0)
            {
                Player visitor = friends[(int)(DateTime.UtcNow.Date.Ticks / TimeSpan.TicksPerDay % friends.Count)];
                visit["id"] = visitor.PlayerId;
                visit["flag"] = player.VisitedToday.Contains(visitor.PlayerId) ? 1 : 0;
                visit["leader"] = visitor.Leader;
                visit["name"] = visitor.Name;
                visit["cosplay"] = visitor.Character(visitor.Leader) == null ? 0 : visitor.Character(visitor.Leader).Cosplay;
                if (!player.VisitedToday.Contains(visitor.PlayerId))
                    player.VisitedToday.Add(visitor.PlayerId);
            }
            return new JsonObject { ["visit"] = visit };
        }

        /// <summary>ConnectChat.CheckNews -> RequestNewsTicker {sno, time}: the system messages after sno, and the last sno.</summary>
        JsonObject SystemMessages(Request inRequest)
        {
            Me(inRequest);
            int after = Int(inRequest.Body, "sno");
            JsonArray info = new JsonArray();
            int last = after;
            foreach (ChatLine line in State.SystemMessages)
            {
                if (line.Sno <= after)
                    continue;
                info.Add(new JsonObject { ["sno"] = line.Sno, ["msg"] = line.Message, ["time"] = new DateTimeOffset(line.Time).ToUnixTimeMilliseconds() });
                last = Math.Max(last, line.Sno);
            }
            return new JsonObject { ["info"] = info, ["last_sno"] = last };
        }

        /// <summary>ConnectChat.RequestWorldChat {sno, sys_sno}: the world chat lines after sno and the system messages after sys_sno (the last ChatPage of them), and the last sno of each.</summary>
        JsonObject GetWorldChat(Request inRequest)
        {
            Me(inRequest);
            int afterWorld = Int(inRequest.Body, "sno");
            int afterSystem = Int(inRequest.Body, "sys_sno");
            List<ChatLine> lines = new List<ChatLine>();
            int lastWorld = afterWorld;
            int lastSystem = afterSystem;
            foreach (ChatLine line in State.WorldChat)
            {
                if (line.Sno <= afterWorld)
                    continue;
                lines.Add(line);
                lastWorld = Math.Max(lastWorld, line.Sno);
            }
            foreach (ChatLine line in State.SystemMessages)
            {
                if (line.Sno <= afterSystem)
                    continue;
                lines.Add(line);
                lastSystem = Math.Max(lastSystem, line.Sno);
            }
            lines.Sort((a, b) => a.Sno.CompareTo(b.Sno));
            JsonArray chats = new JsonArray();
            for (int i = Math.Max(0, lines.Count - ChatPage); i < lines.Count; i++)
                chats.Add(lines[i].ToJson());
            return new JsonObject { ["chats"] = chats, ["last_sno"] = lastWorld, ["sys_last_sno"] = lastSystem };
        }

        /// <summary>ConnectChat.RequestMyWorldChatMsg {msg}: adds the line to the world chat; answers its time and sno. An empty message is refused.</summary>
        JsonObject SendWorldChat(Request inRequest)
        {
            Player player = Me(inRequest);
            string message = Str(inRequest.Body, "msg").Trim();
            if (message.Length == 0)
                throw new ServerError(ErrorCode.BadRequest, "empty message");
            ChatLine line = State.AddChat(State.WorldChat, State.KindChat, player, message, DateTime.UtcNow);
            return new JsonObject { ["time"] = Time(line.Time), ["sno"] = line.Sno };
        }

        /// <summary>CrystalPanel -> ConnectInfo.RequestCrystalInfo: the player's crystals, free and bought.</summary>
        JsonObject CrystalInfo(Request inRequest)
        {
            Player player = Me(inRequest);
            return new JsonObject { ["free"] = player.Crystal - player.BuyCrystal, ["buy"] = player.BuyCrystal };
        }

        /// <summary>ConnectInfo.RequestSaveTutorial {main}: keeps the main tutorial's flags (sent back in the save).</summary>
        JsonObject SaveTutorial(Request inRequest)
        {
            Player player = Me(inRequest);
            player.Tutorial = Int(inRequest.Body, "main", player.Tutorial);
            return new JsonObject();
        }
    }
}
