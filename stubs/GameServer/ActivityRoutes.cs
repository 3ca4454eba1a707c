// Stands in for the game server's answers to mail, despatch, album, activities and exchange, serial and invitation codes, timed rewards, rankings, praise and achievements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The refusals of this area (the client shows "Server_&lt;code&gt;").</summary>
        public const int CodeNotValid = 1401;
        public const int CodeUsed = 1402;
        public const int NotReady = 1403;
        /// <summary>No timed reward window is open, or its reward was taken (ConnectInfo.RequestTimerReward).</summary>
        public const int TimerRewardTaken = 2025;

        /// <summary>Environment variable: seconds by which a despatch mission counts as sent earlier than it is (see DespatchClockOffset).</summary>
        public const string DespatchOffsetVariable = "GAME_SERVER_DESPATCH_OFFSET";
        /// <summary>What each side gets when an invitation code is used (crystals).</summary>
        public const int InvitationCrystal = 20;
        /// <summary>How many rows one ranking request answers at most.</summary>
        public const int RankPage = 50;

        /// <summary>The serial codes this server has issued, each with its gift [kind, id, count]...; a player redeems each once.</summary>
        public static readonly Dictionary<string, int[][]> SerialCodes = new Dictionary<string, int[][]>(StringComparer.OrdinalIgnoreCase)
        {
            ["WELCOME"] = new[] { new[] { OwnerKind.Crystal, 0, 30 }, new[] { OwnerKind.Coin, 0, 1000 } },
            ["PETFRIENDS"] = new[] { new[] { OwnerKind.Item, 30001, 2 } },
        };

        /// <summary>
        /// The despatch clock's offset: a mission sent now counts as sent this much earlier, so it
        /// comes back that much sooner (for runs and tests; from DespatchOffsetVariable, else 0).
        /// </summary>
        public TimeSpan DespatchClockOffset;
        readonly Random random = new Random();

        partial void AddActivityRoutes()
        {
            int offset;
            if (int.TryParse(Environment.GetEnvironmentVariable(DespatchOffsetVariable), out offset))
                DespatchClockOffset = TimeSpan.FromSeconds(offset);
            Route("Info/Info_Mails", GetMails);
            Route("Mail/Mail_GetGift", TakeMailGift);
            Route("Mail/Mail_DelMail", DeleteMail);
            Route("Despatch/Despatch_Setting", SendDespatch);
            Route("Despatch/Despatch_Report", ReportDespatch);
            Route("despatch/relist", RelistDespatch);
            Route("Album/Album_Report", ReportAlbum);
            Route("activity/getExchangeInfo", ExchangeInfo);
            Route("activity/exchangeItem", ExchangeItem);
            Route("register/codes", RedeemCode);
            Route("info/useInvitation", UseInvitation);
            Route("activity/timereward", TimerReward);
            Route("ActivityRankInfo/Info_ActivityRank", ActivityRank);
            Route("register/pipigood", Praise);
            Route("Revision/Revision_GetAchiGift", TakeAchievementGift);
        }

        #region Texts
        /// <summary>The text of a Message row (Msg0); the key itself when there is none.</summary>
        internal static string Text(string inKey)
        {
            foreach (JsonObject row in Tables.Rows("Message"))
            {
                if ((string)row["ItsKey"] == inKey)
                    return (string)row["Msg0"] ?? inKey;
            }
            return inKey;
        }

        /// <summary>The text of a row's localised field ({ItsKey, Msg0}).</summary>
        internal static string LocalName(JsonObject inRow, string inField)
        {
            JsonObject message = inRow == null ? null : inRow[inField] as JsonObject;
            return message == null ? string.Empty : (string)message["Msg0"] ?? string.Empty;
        }
        #endregion

        #region Mail
        /// <summary>MailBoxPanel -> ConnectInfo.DoGetMails {id}: "list" of the mails after that id (expired ones are dropped).</summary>
        JsonObject GetMails(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            player.Mails.RemoveAll(x => x.Expires < now);
            long after = Int(inRequest.Body, "id");
            JsonArray list = new JsonArray();
            foreach (Mail mail in player.Mails)
            {
                if (mail.Id > after)
                    list.Add(mail.ToJson());
            }
            return new JsonObject { ["list"] = list };
        }

        /// <summary>
        /// GeneralMailInfo / MailBoxPanel -> ConnectMail.DoGetGift {action, id}: action 0 takes the
        /// gift of mail id, 1 the gifts of every mail up to id; those mails go (a friend's gift in
        /// one is no longer support). Answers the "reward" and the "list" of mails taken. Refused
        /// (1001): no such mail with a gift.
        /// </summary>
        JsonObject TakeMailGift(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            long id = Int(inRequest.Body, "id");
            bool all = Int(inRequest.Body, "action") == 1;
            List<Mail> taken = player.Mails.FindAll(x => x.Gift.Count > 0 && (all ? x.Id <= id : x.Id == id));
            if (taken.Count == 0)
                throw new ServerError(ErrorCode.BadRequest, "no mail with a gift: " + id);
            Reward reward = new Reward(player, now);
            JsonArray list = new JsonArray();
            foreach (Mail mail in taken)
            {
                reward.GiveAll(mail.Gift);
                player.Mails.Remove(mail);
                player.Supports.RemoveAll(x => x.Mail == mail);
                list.Add(mail.Id);
            }
            player.CountAchievement(AchievementKind.MailGifts, taken.Count, now);
            return new JsonObject { ["reward"] = reward.ToJson(), ["list"] = list };
        }

        /// <summary>MailBoxPanel.OnButtonMailDelClicked -> ConnectMail.DoDelMail {id}: the mail goes; answers its id. Refused (1001): no such mail.</summary>
        JsonObject DeleteMail(Request inRequest)
        {
            Player player = Me(inRequest);
            long id = Int(inRequest.Body, "id");
            if (player.Mails.RemoveAll(x => x.Id == id) == 0)
                throw new ServerError(ErrorCode.BadRequest, "no mail " + id);
            return new JsonObject { ["id"] = id };
        }
        #endregion

        #region Despatch
        /// <summary>
        /// DespatchPanel -> ConnectDespatch.SettingDespatch {id, pets, double_reward}: sends the
        /// pets (owned, on no other mission, at least one) on the waiting mission id; a doubled
        /// reward costs DecorationDouble crystals. Answers the mission ("despatch") and the
        /// crystals. Refused: a mission not waiting or pets that can't go (1001), too few crystals (1404).
        /// </summary>
        JsonObject SendDespatch(Request inRequest)
        {
            Player player = Me(inRequest);
            DespatchMission mission = player.Despatches.Find(x => x.Id == Int(inRequest.Body, "id") && x.Status == 0);
            JsonArray pets = inRequest.Body["pets"] as JsonArray ?? new JsonArray();
            if (mission == null || pets.Count > mission.Pets.Count)
                throw new ServerError(ErrorCode.BadRequest, "no waiting mission for these pets");
            List<int> sent = new List<int>();
            foreach (JsonNode pet in pets)
            {
                int id = (int)pet;
                if (id != 0 && (player.Character(id) == null || sent.Contains(id) || player.Despatches.Exists(x => x.Pets.Contains(id) && x != mission)))
                    throw new ServerError(ErrorCode.BadRequest, "pet " + id + " cannot go");
                sent.Add(id);
            }
            if (!sent.Exists(x => x != 0))
                throw new ServerError(ErrorCode.BadRequest, "no pet sent");
            bool doubled = Int(inRequest.Body, "double_reward") == 1;
            int cost = doubled ? Tables.Parameter("DecorationDouble", 50) : 0;
            if (player.Crystal < cost)
                throw new ServerError(ErrorCode.NotEnough, "too few crystals");
            player.Change(OwnerKind.Crystal, 0, -cost);
            for (int i = 0; i < mission.Pets.Count; i++)
                mission.Pets[i] = i < sent.Count ? sent[i] : 0;
            mission.Status = 1;
            mission.Double = doubled ? 1 : 0;
            mission.Finish = DateTime.UtcNow.AddSeconds(mission.Seconds) - DespatchClockOffset;
            return new JsonObject { ["despatch"] = mission.ToJson(), ["crystal"] = player.Crystal };
        }

        /// <summary>
        /// DespatchPanel.Report -> ConnectDespatch.ReportDespatch {id, action}: brings the mission
        /// back, action 0 once its time is up, 1 now for one crystal per started Recruit_acc
        /// seconds left (none under one). The Despatch row's Rewards (doubled when paid for) and
        /// Exp for each pet, half again for a big success (status 2: every pet meets a wish; else
        /// 1); the mission is replaced. Answers status, the new mission ("despatch"), "reward"
        /// (with one exp entry [Exp, 0, exp] that the client gives each pet), the pets' exp
        /// ("pets"), crystals and skips. Refused: no mission under way (1001), time not up (1403),
        /// too few crystals (1404).
        /// </summary>
        JsonObject ReportDespatch(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            DespatchMission mission = player.Despatches.Find(x => x.Id == Int(inRequest.Body, "id") && x.Status == 1);
            if (mission == null)
                throw new ServerError(ErrorCode.BadRequest, "no mission under way");
            if (Int(inRequest.Body, "action") == 1)
            {
                int left = (int)Math.Ceiling((mission.Finish - now).TotalSeconds);
                int block = Math.Max(1, Tables.Parameter("Recruit_acc", 180));
                int cost = left < block ? 0 : left / block + (left % block > 0 ? 1 : 0);
                if (player.Crystal < cost)
                    throw new ServerError(ErrorCode.NotEnough, "too few crystals");
                player.Change(OwnerKind.Crystal, 0, -cost);
                player.DespatchSkipCount++;
            }
            else if (now < mission.Finish)
                throw new ServerError(NotReady, "the mission is not back yet");

            List<int> pets = mission.Pets.FindAll(x => x != 0);
            bool big = pets.TrueForAll(x => player.Fits(x, mission.Fits));
            JsonObject row = Tables.Row("Despatch", mission.Id);
            Reward reward = new Reward(player, now);
            if (row["Rewards"] is JsonArray rewards)
            {
                foreach (JsonNode entry in rewards)
                {
                    int count = (int)entry[2] * (mission.Double == 1 ? 2 : 1);
                    reward.Give((int)entry[0], (int)entry[1], big ? count + count / 2 : count);
                }
            }
            int exp = Tables.Int(row, "Exp");
            exp = big ? exp + exp / 2 : exp;
            JsonArray petExp = new JsonArray();
            foreach (int pet in pets)
            {
                OwnedCharacter character = player.Character(pet);
                character.AddExp(exp);
                petExp.Add(character.ExpJson());
            }
            JsonObject rewardJson = reward.ToJson();
            if (exp > 0)
                ((JsonArray)rewardJson["info"]).Add(new JsonArray(OwnerKind.Exp, 0, exp));
            player.CountAchievement(AchievementKind.Despatches, 1, now);
            DespatchMission next = player.ReplaceDespatch(mission, random);
            return new JsonObject
            {
                ["status"] = big ? 2 : 1,
                ["despatch"] = next.ToJson(),
                ["reward"] = rewardJson,
                ["pets"] = petExp,
                ["crystal"] = player.Crystal,
                ["skip_count"] = player.DespatchSkipCount,
            };
        }

        /// <summary>
        /// DespatchPanel.OnRefreshDespatchButtonClicked -> ConnectDespatch.ReportRelist: for
        /// DecorationResetcost crystals the waiting missions are dealt again, up to
        /// DecorationReset times a day. Answers the list, relists, skips and crystals. Refused:
        /// no relist left or no mission waiting (1403), too few crystals (1404).
        /// </summary>
        JsonObject RelistDespatch(Request inRequest)
        {
            Player player = Me(inRequest);
            player.ResetDespatchCounts(DateTime.UtcNow);
            if (player.DespatchReCount >= Tables.Parameter("DecorationReset", 5) || !player.Despatches.Exists(x => x.Status == 0))
                throw new ServerError(NotReady, "no relist now");
            int cost = Tables.Parameter("DecorationResetcost", 100);
            if (player.Crystal < cost)
                throw new ServerError(ErrorCode.NotEnough, "too few crystals");
            player.Change(OwnerKind.Crystal, 0, -cost);
            player.DespatchReCount++;
            player.Despatches.RemoveAll(x => x.Status == 0);
            player.DealDespatches(random);
            JsonObject reply = GetDespatch(inRequest);
            reply["crystal"] = player.Crystal;
            return reply;
        }
        #endregion

        #region Album
        /// <summary>
        /// AlbumCharComboPage -> ConnectAlbum.Report {kind, id}: takes the prize (GiftList) of
        /// album combo id (kind 1), once all its pets (TeamList) are owned. Answers the "reward".
        /// Refused: no such combo (1001), pets missing or prize taken (1403).
        /// </summary>
        JsonObject ReportAlbum(Request inRequest)
        {
            Player player = Me(inRequest);
            int kind = Int(inRequest.Body, "kind");
            int id = Int(inRequest.Body, "id");
            JsonObject row = Tables.Row("AlbumTeam", id);
            if (row == null || kind != 1 || Tables.Int(row, "Enable") == 0)
                throw new ServerError(ErrorCode.BadRequest, "no album combo " + id);
            List<int> team = Tables.Ints(row, "TeamList");
            if (team.Count == 0 || !team.TrueForAll(x => player.Character(x) != null) || player.AlbumFlags.Exists(x => x[0] == kind && x[1] == id))
                throw new ServerError(NotReady, "the combo's prize cannot be taken");
            player.AlbumFlags.Add(new[] { kind, id });
            Reward reward = new Reward(player, DateTime.UtcNow).GiveAll(Gifts(row["GiftList"] as JsonArray, "GiftCount"));
            player.CountAchievement(AchievementKind.AlbumCombos, 1, DateTime.UtcNow);
            return new JsonObject { ["reward"] = reward.ToJson() };
        }

        /// <summary>A list of baseGift rows {GiftKind, GiftID, &lt;count field&gt;} as [kind, id, count] each.</summary>
        static List<int[]> Gifts(JsonArray inGifts, string inCountField)
        {
            List<int[]> gifts = new List<int[]>();
            foreach (JsonNode node in inGifts ?? new JsonArray())
            {
                JsonObject gift = node as JsonObject;
                gifts.Add(new[] { Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), Tables.Int(gift, inCountField) });
            }
            return gifts;
        }
        #endregion

        #region Activities
        /// <summary>The Activity rows of a type (the client's ActivityType) open now (StarTime..EndTime).</summary>
        static List<JsonObject> OpenActivities(int inType, DateTime inNow)
        {
            List<JsonObject> open = new List<JsonObject>();
            foreach (JsonObject row in Tables.Rows("Activity"))
            {
                DateTime start, end;
                if (Tables.Int(row, "ActivityType") == inType && Tables.Int(row, "Enable", 1) != 0
                    && DateTime.TryParse((string)row["StarTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                    && DateTime.TryParse((string)row["EndTime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out end)
                    && start <= inNow && inNow <= end)
                    open.Add(row);
            }
            return open;
        }

        const int ActivityTimerReward = 0;
        const int ActivityExchange = 2;

        /// <summary>SpecialExchangePanel -> ConnectActivityRankInfo.RequestExangeInfo: "info" {ActivityId, CountList: exchanges left of each} per open exchange activity.</summary>
        JsonObject ExchangeInfo(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            JsonArray info = new JsonArray();
            foreach (JsonObject activity in OpenActivities(ActivityExchange, now))
            {
                int[] done = player.Exchanges(activity, now);
                JsonArray left = new JsonArray();
                JsonArray list = (JsonArray)activity["ExangeList"];
                for (int i = 0; i < list.Count; i++)
                    left.Add(Math.Max(0, Tables.Int(list[i] as JsonObject, "MayChangeCount") - done[i]));
                info.Add(new JsonObject { ["ActivityId"] = Tables.Int(activity, "Id"), ["CountList"] = left });
            }
            return new JsonObject { ["info"] = info };
        }

        /// <summary>
        /// ActivityDetailExangeOne -> ConnectActivityRankInfo.RequestActivityExange {activity_id,
        /// index, amount}: pays the exchange's tickets (ConsumeData) and gives a gift of its
        /// Lottery (LotteryId; first table, by Chances) each time. Answers the "reward" and the
        /// tickets paid ("ticket"). Refused: no such open exchange (1001), none left (1403), too
        /// few tickets (1404).
        /// </summary>
        JsonObject ExchangeItem(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            int index = Int(inRequest.Body, "index");
            int amount = Math.Max(1, Int(inRequest.Body, "amount", 1));
            JsonObject activity = OpenActivities(ActivityExchange, now).Find(x => Tables.Int(x, "Id") == Int(inRequest.Body, "activity_id"));
            JsonArray list = activity == null ? null : (JsonArray)activity["ExangeList"];
            if (list == null || index < 0 || index >= list.Count)
                throw new ServerError(ErrorCode.BadRequest, "no such exchange");
            JsonObject exchange = (JsonObject)list[index];
            int[] done = player.Exchanges(activity, now);
            if (done[index] + amount > Tables.Int(exchange, "MayChangeCount"))
                throw new ServerError(NotReady, "no exchange left");
            List<int[]> costs = new List<int[]>();
            foreach (JsonNode node in exchange["ConsumeData"] as JsonArray ?? new JsonArray())
                costs.Add(new[] { Tables.Int(node as JsonObject, "TicketId"), Tables.Int(node as JsonObject, "TicketCount") * amount });
            if (!costs.TrueForAll(x => player.Holds(OwnerKind.Ticket, x[0]) >= x[1]))
                throw new ServerError(ErrorCode.NotEnough, "too few tickets");
            foreach (int[] cost in costs)
                player.Change(OwnerKind.Ticket, cost[0], -cost[1]);
            done[index] += amount;

            Reward reward = new Reward(player, now);
            JsonArray tables = Tables.Row("Lottery", Tables.Int(exchange, "LotteryId"))?["Tables"] as JsonArray;
            JsonArray gifts = tables == null || tables.Count == 0 ? new JsonArray() : tables[0]["Gifts"] as JsonArray ?? new JsonArray();
            int total = 0;
            foreach (JsonNode gift in gifts)
                total += Math.Max(0, Tables.Int(gift as JsonObject, "Chances"));
            for (int n = 0; n < amount && gifts.Count > 0; n++)
            {
                // By Chances (the first gift when none has a chance).
                JsonObject gift = (JsonObject)gifts[0];
                for (int i = 0, roll = total > 0 ? random.Next(total) : -1; roll >= 0 && i < gifts.Count; i++)
                {
                    gift = (JsonObject)gifts[i];
                    roll -= Math.Max(0, Tables.Int(gift, "Chances"));
                }
                reward.Give(Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), Tables.Int(gift, "GiftCount"));
            }
            JsonArray tickets = new JsonArray();
            foreach (int[] cost in costs)
                tickets.Add(new JsonObject { ["ticket_id"] = cost[0], ["ticket_count"] = player.Holds(OwnerKind.Ticket, cost[0]) });
            return new JsonObject { ["reward"] = reward.ToJson(), ["ticket"] = tickets };
        }

        /// <summary>
        /// TimerRewardUI -> ConnectInfo.RequestTimerReward: gives the Rewards of the timed
        /// reward activity whose window is open and not yet taken. Answers the "reward" and
        /// last_time_reward. Refused (2025): no such window.
        /// </summary>
        JsonObject TimerReward(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            JsonObject activity = OpenActivities(ActivityTimerReward, now).Find(x => player.LastTimerReward < DateTime.Parse((string)x["StarTime"], CultureInfo.InvariantCulture));
            if (activity == null)
                throw new ServerError(TimerRewardTaken, "no timed reward open");
            player.LastTimerReward = now;
            Reward reward = new Reward(player, now).GiveAll(Gifts(activity["Rewards"] as JsonArray, "GiftCount"));
            return new JsonObject { ["reward"] = reward.ToJson(), ["last_time_reward"] = Time(now) };
        }

        /// <summary>
        /// ConnectActivityRankInfo.GetActivityRankingTop {id, start, size}: the players ranked by
        /// the exchanges they have done in activity id; rows start..start+size-1 (from 1), each
        /// {rank, player_name, score, info: the leader and its equipment}, and the player's own
        /// score and rank.
        /// </summary>
        JsonObject ActivityRank(Request inRequest)
        {
            Player player = Me(inRequest);
            int id;
            int.TryParse(Str(inRequest.Body, "id"), out id);
            List<Player> players = new List<Player>(State.Players());
            Func<Player, int> score = x =>
            {
                int[] done;
                int sum = 0;
                if (x.ExchangesDone.TryGetValue(id, out done))
                    Array.ForEach(done, d => sum += d);
                return sum;
            };
            players.Sort((a, b) => score(b) != score(a) ? score(b).CompareTo(score(a)) : string.CompareOrdinal(a.PlayerId, b.PlayerId));
            int start = Math.Max(1, Int(inRequest.Body, "start", 1));
            int size = Math.Min(RankPage, Math.Max(0, Int(inRequest.Body, "size")));
            JsonArray list = new JsonArray();
            for (int rank = start; rank < start + size && rank <= players.Count; rank++)
            {
                Player other = players[rank - 1];
                OwnedCharacter leader = other.Character(other.Leader);
                OwnedEquip equip = leader == null ? null : other.Equip(leader.Equip);
                list.Add(new JsonObject
                {
                    ["rank"] = rank,
                    ["player_name"] = other.Name,
                    ["score"] = score(other),
                    ["info"] = new JsonObject
                    {
                        ["character_id"] = other.Leader,
                        ["character_level"] = leader == null ? 1 : leader.Level,
                        ["equip_id"] = equip == null ? 0 : equip.Id,
                        ["equip_level"] = equip == null ? 0 : equip.Level,
                    },
                });
            }
            return new JsonObject { ["my_score"] = score(player), ["my_rank"] = players.IndexOf(player) + 1, ["list"] = list };
        }

        /// <summary>ConnectInfo.RequestPraise: the player's "good" counts once; answers pipigood {game: the goods before this one, player: 1 when this one counted}.</summary>
        JsonObject Praise(Request inRequest)
        {
            Player player = Me(inRequest);
            int game = 0;
            foreach (Player other in State.Players())
                game += other.Praised ? 1 : 0;
            bool allow = !player.Praised;
            player.Praised = true;
            return new JsonObject { ["pipigood"] = new JsonObject { ["game"] = game, ["player"] = allow ? 1 : 0 } };
        }
        #endregion

        #region Codes
        /// <summary>ExchangePanel -> ConnectRegister.RequestNumberExchange {code}: the gift of one of SerialCodes, once. Refused: an empty or unknown code (1401), one used (1402).</summary>
        JsonObject RedeemCode(Request inRequest)
        {
            Player player = Me(inRequest);
            string code = Str(inRequest.Body, "code").Trim();
            int[][] gift;
            if (!SerialCodes.TryGetValue(code, out gift))
                throw new ServerError(CodeNotValid, "unknown code");
            if (player.CodesUsed.Exists(x => string.Equals(x, code, StringComparison.OrdinalIgnoreCase)))
                throw new ServerError(CodeUsed, "code used");
            player.CodesUsed.Add(code);
            return new JsonObject { ["reward"] = new Reward(player, DateTime.UtcNow).GiveAll(gift).ToJson() };
        }

        /// <summary>
        /// ExchangePanel -> ConnectInfo.RequestFriendCode {code}: the friend code of another
        /// player, once per player: both get InvitationCrystal crystals, the inviter by mail.
        /// Answers the "reward". Refused: an empty, unknown or own code (1401), an invitation used already (1402).
        /// </summary>
        JsonObject UseInvitation(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            string code = Str(inRequest.Body, "code").Trim();
            Player inviter = null;
            foreach (Player other in State.Players())
            {
                if (code.Length > 0 && other != player && string.Equals(other.FriendCode, code, StringComparison.OrdinalIgnoreCase))
                    inviter = other;
            }
            if (inviter == null)
                throw new ServerError(CodeNotValid, "unknown invitation code");
            if (player.InvitedBy.Length > 0)
                throw new ServerError(CodeUsed, "an invitation was used already");
            player.InvitedBy = inviter.PlayerId;
            int[] gift = { OwnerKind.Crystal, 0, InvitationCrystal };
            inviter.SendMail(Text("Mail_InvitationTitle"), string.Format(Text("Mail_InvitationContent"), player.Name), Text("Mail_SenderGame"), new[] { gift }, now);
            return new JsonObject { ["reward"] = new Reward(player, now).GiveAll(new[] { gift }).ToJson() };
        }
        #endregion

        #region Achievements
        /// <summary>
        /// AchievementInfoPanel / DailyInfoPanel -> DailyInfo.GetAchiGift {achiid, kind}: takes
        /// the gift (GiftKind, GiftID, GiftValue) of a done achievement (status 1 -> 2). Answers
        /// the "reward". Refused: no such achievement (1001), not done or taken (1403).
        /// </summary>
        JsonObject TakeAchievementGift(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            player.ResetDailyAchievements(now);
            JsonObject row = Tables.Row("Achievement", Int(inRequest.Body, "achiid"));
            if (row == null)
                throw new ServerError(ErrorCode.BadRequest, "no such achievement");
            AchievementFlag flag = player.Achievements.Find(x => x.Id == Tables.Int(row, "ID"));
            if (flag == null || flag.Status != 1)
                throw new ServerError(NotReady, "the achievement is not done");
            flag.Status = 2;
            Reward reward = new Reward(player, now).Give(Tables.Int(row, "GiftKind"), Tables.Int(row, "GiftID"), Tables.Int(row, "GiftValue"));
            return new JsonObject { ["reward"] = reward.ToJson() };
        }
        #endregion
    }
}
