// Stands in for the game server's battle answers: starting a stage (costs, drops), saving its waves, the end report (stars, rewards, exp, lottery), reviving, sweeping, star rewards, battle items and their supply.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Exp each team member gets from a won battle, per biscuit the battle costs.</summary>
        public const int ExpPerBiscuit = 10;
        /// <summary>Coin a won battle gives, per biscuit it costs.</summary>
        public const int CoinPerBiscuit = 20;
        /// <summary>How long used-up sweeps take to come back.</summary>
        public static readonly TimeSpan SweepWait = TimeSpan.FromHours(24);

        readonly Random battleRandom = new Random();

        partial void AddBattleRoutes()
        {
            Route("Battle/Battle_NewBegin", BattleBegin);
            Route("Battle/Battle_SetWave", BattleSetWave);
            Route("Battle/Battle_End", BattleEnd);
            Route("Battle/Battle_Lottery", BattleLottery);
            Route("Battle/Battle_Lazarus", BattleRevive);
            Route("battle/sweep", BattleSweep);
            Route("battle/getNewStarReward", StarReward);
            Route("Info/Info_FlagBattle", BattleFlags);
            Route("Revision/Revision_UseItem", UseItems);
            Route("Item/Item_SupplyReload", SupplyReload);
            AddPvpRoutes();
        }

        /// <summary>The level (NewBattle LevelInfo) of a battle at a difficulty; 1001 when there is none or it is closed.</summary>
        static JsonObject BattleLevel(int inBattleId, int inDifficulty)
        {
            JsonArray levels = Tables.Row("NewBattle", inBattleId)?["LevelInfo"] as JsonArray;
            JsonObject level = levels != null && inDifficulty >= 0 && inDifficulty < levels.Count ? levels[inDifficulty] as JsonObject : null;
            if (level == null || Tables.Int(level, "Enable") == 0)
                throw new ServerError(ErrorCode.BadRequest, "no battle " + inBattleId + " at difficulty " + inDifficulty);
            return level;
        }

        /// <summary>The gifts of a level, [kind, id, count, chance] each.</summary>
        static List<int[]> LevelGifts(JsonObject inLevel)
        {
            List<int[]> gifts = new List<int[]>();
            if (inLevel["GiftList"] is JsonArray list)
            {
                foreach (JsonNode node in list)
                {
                    JsonObject gift = (JsonObject)node;
                    if (Tables.Int(gift, "GiftCount") > 0 && Tables.Int(gift, "Chances") > 0)
                        gifts.Add(new[] { Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), Tables.Int(gift, "GiftCount"), Tables.Int(gift, "Chances") });
                }
            }
            return gifts;
        }

        /// <summary>
        /// Pays what one play of the level costs: its Biscuit count, in biscuits, or in tickets of
        /// its TicketId when it has one. 1001 when the player has too few.
        /// </summary>
        static void PayBattle(Player inPlayer, JsonObject inLevel, DateTime inNow, JsonObject inReply)
        {
            int cost = Tables.Int(inLevel, "Biscuit");
            int ticket = Tables.Int(inLevel, "TicketId");
            inPlayer.RefillBiscuits(inNow);
            int kind = ticket > 0 ? OwnerKind.Ticket : OwnerKind.Biscuit;
            if (inPlayer.Holds(kind, ticket) < cost)
                throw new ServerError(ErrorCode.BadRequest, "too few " + (ticket > 0 ? "tickets" : "biscuits"));
            inPlayer.Change(kind, ticket, -cost);
            inReply["biscuit"] = inPlayer.Biscuit;
            inReply["biscuit_time"] = Time(inPlayer.NextBiscuit(inNow));
            if (ticket > 0)
                inReply["ticket"] = new JsonObject { ["ticket_id"] = ticket, ["ticket_count"] = inPlayer.Holds(OwnerKind.Ticket, ticket) };
        }

        /// <summary>
        /// BattlePrepareHelper.SendNewBattleBeginToServer {event_id, battle_id, battle_type (the
        /// difficulty), team_id, friend_id}: pays the play, rolls the drops (each gift of the level
        /// by its chance) and keeps the battle as under way. Answers biscuits, ticket, the friend
        /// helper when that player exists, "drop", and "support": the items friends sent the
        /// player (Friend_Gift) since the last battle won.
        /// </summary>
        JsonObject BattleBegin(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            int battleId = Int(inRequest.Body, "battle_id");
            int difficulty = Int(inRequest.Body, "battle_type", Int(inRequest.Body, "difficulty"));
            JsonObject level = BattleLevel(battleId, difficulty);
            JsonObject reply = new JsonObject { ["server_time"] = Time(now) };
            PayBattle(player, level, now, reply);

            BattleRun run = new BattleRun { EventId = Int(inRequest.Body, "event_id"), BattleId = battleId, Difficulty = difficulty };
            string friendId = Str(inRequest.Body, "friend_id");
            if (friendId.Length > 0 && friendId != player.PlayerId && State.FindPlayer(friendId) != null)
                run.FriendId = friendId;
            foreach (int[] gift in LevelGifts(level))
            {
                if (battleRandom.Next(100) < gift[3])
                    run.Drops.Add(new[] { gift[0], gift[1], gift[2] });
            }
            player.Battle = run;
            JsonObject state = run.ToJson();
            reply["friend_id"] = run.FriendId;
            reply["drop"] = state["drop"].DeepClone();
            reply["support"] = new JsonArray(player.Supports.ConvertAll(x => (JsonNode)x.ToJson()).ToArray());
            return reply;
        }

        /// <summary>
        /// GameBattleMode.SendBattleCacheToServer {difficulty, battle_id, wave, round, drop_count}:
        /// the wave reached is kept (sign-in offers the battle from there). With type NexStage
        /// (ManagerSignIn.ContinueBattle) the unfinished battle is given up.
        /// </summary>
        JsonObject BattleSetWave(Request inRequest)
        {
            Player player = Me(inRequest);
            if (Int(inRequest.Body, "type") == 1)
            {
                player.Battle = null;
                return new JsonObject();
            }
            BattleRun run = CurrentRun(player, Int(inRequest.Body, "battle_id"));
            run.Wave = Int(inRequest.Body, "wave");
            run.Round = Int(inRequest.Body, "round");
            run.DropCount = Int(inRequest.Body, "drop_count");
            return new JsonObject();
        }

        /// <summary>The battle under way; 1001 when there is none or it is another one.</summary>
        static BattleRun CurrentRun(Player inPlayer, int inBattleId)
        {
            if (inPlayer.Battle == null || inPlayer.Battle.Opponent.Length > 0 || inPlayer.Battle.BattleId != inBattleId)
                throw new ServerError(ErrorCode.BadRequest, "battle " + inBattleId + " is not under way");
            return inPlayer.Battle;
        }

        /// <summary>
        /// PveBattleState's end report {event_id, battle_id, difficulty, win, stars [3], round,
        /// drop_count, use_items, use_skills, friend_id, use_support}. Lost: the battle ends with
        /// nothing. Won: the items used are spent (those of use_support from the friend's support
        /// gift, not the player's own, and that gift's mail goes); the stars are kept (with the ones
        /// won before) and the event is done; the drops, the coin (CoinPerBiscuit) and one crystal per star won for the first
        /// time (starreward) are given, each team member gains exp (ExpPerBiscuit), and one lottery
        /// box per star won holds a gift drawn from the level's gifts, given when it is opened
        /// (Battle_Lottery). Answers coin, starreward, reward, characters (BattleEndCharacterData)
        /// and lottery (the boxes' gifts).
        /// </summary>
        JsonObject BattleEnd(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            BattleRun run = CurrentRun(player, Int(inRequest.Body, "battle_id"));
            player.Battle = null;
            JsonObject reply = new JsonObject();
            if (Int(inRequest.Body, "win") == 0)
                return reply;

            Reward reward = new Reward(player, now);
            SortedSet<int> items = new SortedSet<int>();
            List<int> supports = Tables.Ints(inRequest.Body, "use_support");
            foreach (int item in Tables.Ints(inRequest.Body, "use_items"))
            {
                // A use from a friend's gift costs the player nothing and takes the gift's mail; the
                // gifts end with the battle below.
                SupportGift gift = supports.Contains(item) ? player.Supports.Find(x => x.ItemId == item && x.Count > 0) : null;
                if (gift != null)
                    player.Mails.Remove(gift.Mail);
                else if (player.Holds(OwnerKind.Item, item) > 0)
                    player.Change(OwnerKind.Item, item, -1);
                items.Add(item);
            }
            player.Supports.Clear();

            BattleStars flag = player.Stars(run.BattleId, run.Difficulty);
            if (flag == null)
                player.BattleFlags.Add(flag = new BattleStars { BattleId = run.BattleId, Difficulty = run.Difficulty });
            List<int> stars = Tables.Ints(inRequest.Body, "stars");
            int newStars = 0, won = 0;
            for (int i = 0; i < flag.Stars.Length; i++)
            {
                bool star = i < stars.Count && stars[i] > 0;
                won += star ? 1 : 0;
                newStars += star && !flag.Stars[i] ? 1 : 0;
                flag.Stars[i] |= star;
            }
            if (run.EventId != 0 && !player.EventsDone.Contains(run.EventId))
                player.EventsDone.Add(run.EventId);

            JsonObject level = BattleLevel(run.BattleId, run.Difficulty);
            int biscuits = Tables.Int(level, "Biscuit");
            foreach (int[] drop in run.Drops)
                reward.Give(drop[0], drop[1], drop[2]);
            JsonArray lottery = new JsonArray();
            List<int[]> gifts = LevelGifts(level);
            player.Lottery.Clear();
            for (int i = 0; i < won && gifts.Count > 0; i++)
            {
                int[] gift = Draw(gifts);
                player.Lottery.Add(gift);
                lottery.Add(new JsonObject { ["GiftKind"] = gift[0], ["GiftID"] = gift[1], ["GiftCount"] = gift[2], ["GiftChances"] = gift[3], ["GiftQuality"] = 1 });
            }
            int coin = biscuits * CoinPerBiscuit;
            player.Coin += coin;
            player.Crystal += newStars;

            JsonArray characters = new JsonArray();
            int teamIndex = Math.Clamp(player.TeamIndex, 0, player.Teams.Length - 1);
            foreach (int id in player.Teams[teamIndex])
            {
                OwnedCharacter character = player.Character(id);
                if (character == null)
                    continue;
                character.AddExp(biscuits * ExpPerBiscuit);
                characters.Add(new JsonObject
                {
                    ["character_id"] = character.Id,
                    ["character_level"] = character.Level,
                    ["character_exp"] = character.Exp,
                    ["character_allexp"] = character.AllExp,
                    ["character_friendship"] = character.Mood,
                });
            }

            reply["coin"] = coin;
            reply["starreward"] = newStars;
            // The items held now: those spent and those given.
            JsonObject rewardJson = reward.ToJson();
            foreach (JsonNode node in (JsonArray)rewardJson["info"])
            {
                if ((int)node[0] == OwnerKind.Item)
                    items.Add((int)node[1]);
            }
            if (items.Count > 0)
                rewardJson["items"] = player.CountsJson(OwnerKind.Item, player.Items, items);
            reply["reward"] = rewardJson;
            reply["characters"] = characters;
            reply["lottery"] = lottery;
            return reply;
        }

        /// <summary>
        /// DrawingGiftPage's box (ConnectBattle.BattleLottery, no fields): opens the first unopened
        /// lottery box of the last battle won and gives its gift. 1001 when no box is left. Answers
        /// lottery (the box's gift) and reward.
        /// </summary>
        JsonObject BattleLottery(Request inRequest)
        {
            Player player = Me(inRequest);
            if (player.Lottery.Count == 0)
                throw new ServerError(ErrorCode.BadRequest, "no lottery box to open");
            int[] gift = player.Lottery[0];
            player.Lottery.RemoveAt(0);
            Reward reward = new Reward(player, DateTime.UtcNow);
            reward.Give(gift[0], gift[1], gift[2]);
            return new JsonObject
            {
                ["lottery"] = new JsonObject { ["GiftKind"] = gift[0], ["GiftID"] = gift[1], ["GiftCount"] = gift[2], ["GiftChances"] = gift[3], ["GiftQuality"] = 1 },
                ["reward"] = reward.ToJson(),
            };
        }

        /// <summary>One gift of the list, drawn with its chance as weight.</summary>
        int[] Draw(List<int[]> inGifts)
        {
            int total = 0;
            foreach (int[] gift in inGifts)
                total += gift[3];
            int pick = battleRandom.Next(total);
            foreach (int[] gift in inGifts)
            {
                if ((pick -= gift[3]) < 0)
                    return gift;
            }
            return inGifts[inGifts.Count - 1];
        }

        /// <summary>
        /// BattleAgainPanel's revive (PveBattleState.OnRevive) {battle_id}: the team stands up
        /// again for the Parameter CrystalToContinue crystals. 1001 without enough crystals or a
        /// battle under way. Answers the crystals left.
        /// </summary>
        JsonObject BattleRevive(Request inRequest)
        {
            Player player = Me(inRequest);
            CurrentRun(player, Int(inRequest.Body, "battle_id"));
            int price = Tables.Parameter("CrystalToContinue", 10);
            if (player.Crystal < price)
                throw new ServerError(ErrorCode.BadRequest, "too few crystals to revive");
            player.Change(OwnerKind.Crystal, 0, -price);
            return new JsonObject { ["crystal"] = player.Crystal, ["buy_crystal"] = player.BuyCrystal };
        }

        /// <summary>
        /// MainBattleStageUI.OnButtonSweepClicked {battleid, type}: a battle won with every star at
        /// that difficulty is won again at once: its cost is paid, one sweep is used (when none are
        /// left, they come back after SweepWait), its gifts are given by their chance and its coin.
        /// 1001 without every star, sweeps or biscuits.
        /// </summary>
        JsonObject BattleSweep(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            int battleId = Int(inRequest.Body, "battleid");
            int difficulty = Int(inRequest.Body, "type");
            JsonObject level = BattleLevel(battleId, difficulty);
            BattleStars flag = player.Stars(battleId, difficulty);
            if (flag == null || !Array.TrueForAll(flag.Stars, x => x))
                throw new ServerError(ErrorCode.BadRequest, "only a battle won with every star is swept");
            if (player.SweepsLeft(now) <= 0)
                throw new ServerError(ErrorCode.BadRequest, "no sweeps left");
            JsonObject reply = new JsonObject();
            PayBattle(player, level, now, reply);
            if (--player.SweepCount == 0)
                player.SweepTime = now + SweepWait;

            Reward reward = new Reward(player, now);
            foreach (int[] gift in LevelGifts(level))
            {
                if (battleRandom.Next(100) < gift[3])
                    reward.Give(gift[0], gift[1], gift[2]);
            }
            int coin = Tables.Int(level, "Biscuit") * CoinPerBiscuit;
            player.Coin += coin;
            reply["biscuit_time"] = new DateTimeOffset(player.NextBiscuit(now)).ToUnixTimeMilliseconds();
            reply["battle_sweep_time"] = Time(player.SweepTime);
            reply["battle_sweep_count"] = player.SweepCount;
            reply["coin"] = coin;
            reply["reward"] = reward.ToJson();
            return reply;
        }

        /// <summary>
        /// MainBattleStageUI.OnButtonGetStarRewardClicked {id, type}: the NewStarReward row's gifts
        /// at that difficulty, once the player holds its StarCount stars in its chapter at that
        /// difficulty. 1001 for a row taken already or too few stars.
        /// </summary>
        JsonObject StarReward(Request inRequest)
        {
            Player player = Me(inRequest);
            int id = Int(inRequest.Body, "id");
            int difficulty = Int(inRequest.Body, "type");
            JsonObject row = Tables.Row("NewStarReward", id);
            if (row == null || player.StarRewardsTaken.Exists(x => x[0] == id && x[1] == difficulty))
                throw new ServerError(ErrorCode.BadRequest, "no star reward " + id + " to take");
            int chapter = Tables.Int(row, "ChapterIndex");
            int stars = 0;
            foreach (JsonObject ev in Tables.Rows("Events"))
            {
                if (Tables.Int(ev, "Kind") != 1 || Str(ev, "CharterIndex") != chapter.ToString())
                    continue;
                BattleStars flag = player.Stars(Tables.Int(ev, "BattleID"), difficulty);
                if (flag != null)
                    stars += Array.FindAll(flag.Stars, x => x).Length;
            }
            if (stars < Tables.Int(row, "StarCount"))
                throw new ServerError(ErrorCode.BadRequest, "too few stars for star reward " + id);
            player.StarRewardsTaken.Add(new[] { id, difficulty });

            Reward reward = new Reward(player, DateTime.UtcNow);
            string[] lists = { "EasyReward", "HardReward", "ExtremeReward" };
            if (difficulty >= 0 && difficulty < lists.Length && row[lists[difficulty]] is JsonArray gifts)
            {
                foreach (JsonNode node in gifts)
                {
                    JsonObject gift = (JsonObject)node;
                    if (Tables.Int(gift, "GiftCount") > 0)
                        reward.Give(Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), Tables.Int(gift, "GiftCount"));
                }
            }
            return new JsonObject { ["reward"] = reward.ToJson() };
        }

        /// <summary>SaveFlags.RefreshBattleFlags: "list" {id, difficulty, star} per battle won.</summary>
        JsonObject BattleFlags(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonArray list = new JsonArray();
            foreach (BattleStars flag in player.BattleFlags)
                list.Add(flag.ToJson());
            return new JsonObject { ["list"] = list };
        }

        /// <summary>BattlePrepareHelper.SendUsingItemsToServer {useitems: five item ids, "" empty}: keeps the slots (an item not held is left empty).</summary>
        JsonObject UseItems(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonArray slots = inRequest.Body["useitems"] as JsonArray ?? new JsonArray();
            for (int i = 0; i < player.UsingItems.Length; i++)
            {
                string slot = i < slots.Count && slots[i] is JsonValue value && value.TryGetValue(out string text) ? text : string.Empty;
                player.UsingItems[i] = int.TryParse(slot, out int id) && player.Holds(OwnerKind.Item, id) > 0 ? slot : string.Empty;
            }
            return new JsonObject();
        }

        /// <summary>
        /// CostCrystalHelper.BuyItemSupplyReload {list: item ids}: each item listed gets the
        /// Parameter ItemSupplyCount more, for ItemSupplyPrice crystals an item. 1001 for an empty
        /// list, an unknown item or too few crystals. Answers price, crystal, supply_count and the
        /// items' new counts (list).
        /// </summary>
        JsonObject SupplyReload(Request inRequest)
        {
            Player player = Me(inRequest);
            List<int> items = Tables.Ints(inRequest.Body, "list");
            if (items.Count == 0 || items.Exists(x => Tables.Row("Items", x) == null))
                throw new ServerError(ErrorCode.BadRequest, "no items to refill");
            int price = items.Count * Tables.Parameter("ItemSupplyPrice", 5);
            if (player.Crystal < price)
                throw new ServerError(ErrorCode.BadRequest, "too few crystals to refill");
            player.Change(OwnerKind.Crystal, 0, -price);
            foreach (int item in items)
                player.Change(OwnerKind.Item, item, Tables.Parameter("ItemSupplyCount", 3));
            player.SupplyCount++;
            return new JsonObject
            {
                ["price"] = price,
                ["crystal"] = player.Crystal,
                ["supply_count"] = player.SupplyCount,
                ["list"] = player.CountsJson(OwnerKind.Item, player.Items, items),
            };
        }
    }
}
