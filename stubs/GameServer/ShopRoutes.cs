// Stands in for the game server's shop: gacha and tickets, the recruit, coin and crystal purchases, store orders (real money stays unpaid), monthly cards, gifts to friends, cosplay, the pet room's toys and decorations.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Not possible now: bought out, already owned, not owned, or the wrong state (the text Server_1202).</summary>
        public const int NotNow = 1202;
        /// <summary>E_TutorialFlag.Gacha: the first shot of a gacha is free until it is done.</summary>
        public const int GachaTutorial = 11;

        /// <summary>Added to the clock of the shop's timers (recruit search, toys), for runs and tests.</summary>
        public TimeSpan ShopClockOffset;

        readonly Random shopRandom = new Random();

        partial void AddShopRoutes()
        {
            Route("iapb/menu", IapMenu);
            Route("gacha", DoGacha);
            Route("ticket/use", UseTicket);
            Route("ticket/buy", BuyTicket);
            Route("recruit/review", RecruitReview);
            Route("recruit/find", RecruitFind);
            Route("recruit/fastreview", RecruitFinishNow);
            Route("recruit/cancelfind", RecruitCancel);
            Route("recruit/interview", RecruitInterview);
            Route("revision/shopping", ShopBuy);
            Route("iapb/orderid", IapOrderId);
            Route("iapb/behind", IapBehind);
            Route("vip/receiveReward", MonthlyReceive);
            Route("friend/rich", PresentToFriend);
            Route("character/makeUP", MakeUp);
            Route("toy/setting", ToyPlace);
            Route("toy/wake", ToyWake);
            Route("toy/receive", ToyReceive);
            Route("decoration/buy", DecorationBuy);
            Route("decoration/setup", DecorationSetup);
        }

        DateTime ShopNow()
        {
            return DateTime.UtcNow + ShopClockOffset;
        }

        #region Gacha and tickets
        /// <summary>
        /// ConnectGacha.RequestDoGacha {id, action: 0 one shot, 1 MutiShotCount shots}: pays as
        /// CostUI shows it: the first single shot is free while the gacha tutorial is not done,
        /// else the lottery's ticket when the player holds enough, else its CostType price.
        /// Answers the ticket left, or cost_type and cost_coin (what the client takes off), and
        /// the reward of the draws.
        /// </summary>
        JsonObject DoGacha(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject lottery = Tables.Row("Lottery", Int(inRequest.Body, "id"));
            if (lottery == null)
                throw new ServerError(ErrorCode.BadRequest, "no such lottery");
            bool multi = Int(inRequest.Body, "action") != 0;
            JsonObject reply = new JsonObject { ["cost_type"] = Tables.Int(lottery, "CostType"), ["cost_coin"] = 0 };
            int ticketId = Tables.Int(lottery, "TicketId");
            int tickets = Tables.Int(lottery, multi ? "MultiShotTicketCount" : "OneShotTicketCount");
            if (!multi && (player.Tutorial & (1 << GachaTutorial)) == 0)
                player.Tutorial |= 1 << GachaTutorial;
            else if (ticketId > 0 && player.Holds(OwnerKind.Ticket, ticketId) >= tickets)
            {
                player.Change(OwnerKind.Ticket, ticketId, -tickets);
                reply["ticket"] = player.TicketJson(ticketId);
            }
            else
            {
                int price = Tables.Int(lottery, multi ? "MutiShotCostVale" : "OnShotCostValue");
                Pay(player, CostOwnerKind(Tables.Int(lottery, "CostType")), 0, price);
                reply["cost_coin"] = price;
            }
            Reward reward = new Reward(player, ShopNow());
            for (int i = multi ? Tables.Int(lottery, "MutiShotCount", 1) : 1; i > 0; i--)
                Draw(reward, lottery);
            reply["reward"] = reward.ToJson();
            return reply;
        }

        /// <summary>Gives one gift of the lottery, each of its tables' gifts weighted by its Chances.</summary>
        void Draw(Reward inReward, JsonObject inLottery)
        {
            List<JsonObject> gifts = new List<JsonObject>();
            int total = 0;
            foreach (JsonObject gift in Gifts(inLottery))
            {
                gifts.Add(gift);
                total += Tables.Int(gift, "Chances");
            }
            int pick = shopRandom.Next(Math.Max(1, total));
            foreach (JsonObject gift in gifts)
            {
                pick -= Tables.Int(gift, "Chances");
                if (pick < 0)
                {
                    inReward.Give(Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), Tables.Int(gift, "GiftCount", 1));
                    return;
                }
            }
        }

        static IEnumerable<JsonObject> Gifts(JsonObject inLottery)
        {
            if (!(inLottery["Tables"] is JsonArray tables))
                yield break;
            foreach (JsonNode table in tables)
            {
                if (table is JsonObject json && json["Gifts"] is JsonArray gifts)
                {
                    foreach (JsonNode gift in gifts)
                    {
                        if (gift is JsonObject row)
                            yield return row;
                    }
                }
            }
        }

        /// <summary>ConnectShop.RequestUseTicket {id}: spends one ticket on a shot of its lottery (Ticket.LotteryId); answers the ticket left and the reward.</summary>
        JsonObject UseTicket(Request inRequest)
        {
            Player player = Me(inRequest);
            int ticketId = Int(inRequest.Body, "id");
            JsonObject lottery = Tables.Row("Lottery", Tables.Int(Tables.Row("Ticket", ticketId), "LotteryId"));
            if (lottery == null)
                throw new ServerError(ErrorCode.BadRequest, "this ticket draws no lottery");
            Pay(player, OwnerKind.Ticket, ticketId, 1);
            Reward reward = new Reward(player, ShopNow());
            Draw(reward, lottery);
            return new JsonObject { ["ticket"] = player.TicketJson(ticketId), ["reward"] = reward.ToJson() };
        }

        /// <summary>
        /// MessageBoxHelper.ShowTicketNotEnougth -> ConnectShop.RequestBuyTicket {id}: buys one
        /// ticket at unitTicket.NowPrice (the BuyTable row of this purchase) in its PriceType.
        /// Refused: a ticket not for sale, over its BuyLimit or at MaxCount (1202), too little to pay.
        /// </summary>
        JsonObject BuyTicket(Request inRequest)
        {
            Player player = Me(inRequest);
            int ticketId = Int(inRequest.Body, "id");
            JsonObject ticket = Tables.Row("Ticket", ticketId);
            int bought;
            player.TicketBuys.TryGetValue(ticketId, out bought);
            int price = 0;
            int most = 0;
            if (ticket != null && ticket["BuyTable"] is JsonArray table)
            {
                foreach (JsonNode node in table)
                {
                    JsonObject row = node as JsonObject;
                    most = Math.Max(most, Tables.Int(row, "Count"));
                    if (bought + 1 >= Tables.Int(row, "Count"))
                        price = Tables.Int(row, "Price");
                }
            }
            if (Tables.Int(ticket, "CanBuy") == 0 || (Tables.Int(ticket, "BuyLimit") != 0 && bought >= most)
                || player.Holds(OwnerKind.Ticket, ticketId) >= Tables.Int(ticket, "MaxCount", int.MaxValue))
                throw new ServerError(NotNow, "this ticket cannot be bought now");
            int kind = CostOwnerKind(Tables.Int(ticket, "PriceType"));
            Pay(player, kind, 0, price);
            player.Change(OwnerKind.Ticket, ticketId, 1);
            player.TicketBuys[ticketId] = bought + 1;
            return new JsonObject { ["ticket"] = player.TicketJson(ticketId), ["cost"] = Totals(player, kind) };
        }
        #endregion

        #region Recruit
        /// <summary>RecruitHelper -> ConnectGacha.RequestRecruitInfo: the recruit, after a search whose time is up turns to interview and a finished interview to none.</summary>
        JsonObject RecruitReview(Request inRequest)
        {
            Player player = Me(inRequest);
            Recruit recruit = player.Recruit;
            if (recruit.Status == Recruit.Searching && ShopNow() >= recruit.WorkTime)
                recruit.Status = Recruit.Interview;
            if (recruit.Status == Recruit.Interview && recruit.Candidates.TrueForAll(x => x[1] != 0))
                recruit.Reset();
            return RecruitReply(player);
        }

        /// <summary>
        /// HawkeyeCenterPanel -> ConnectGacha.RequestSingleRecruit / RequestPayRecruit {mode,
        /// character_id}: the scout (an owned character) finds up to RecruitCandidates different
        /// characters of its Characters.LotteryId. Mode 0 is free and takes RecruitTime seconds; mode 1
        /// costs Recruit_10 crystals and is done at once. Refused while a recruit is under way.
        /// </summary>
        JsonObject RecruitFind(Request inRequest)
        {
            Player player = Me(inRequest);
            Recruit recruit = player.Recruit;
            int scout = Int(inRequest.Body, "character_id");
            JsonObject lottery = Tables.Row("Lottery", Tables.Int(Tables.Row("Characters", scout), "LotteryId"));
            if (recruit.Status != Recruit.None)
                throw new ServerError(NotNow, "a recruit is under way");
            if (player.Character(scout) == null || lottery == null)
                throw new ServerError(ErrorCode.BadRequest, "this character cannot scout");
            bool paid = Int(inRequest.Body, "mode") == 1;
            if (paid)
                Pay(player, OwnerKind.Crystal, 0, Tables.Parameter("Recruit_10", 1000));
            recruit.Officer = scout;
            recruit.Status = paid ? Recruit.Interview : Recruit.Searching;
            recruit.WorkTime = ShopNow().AddSeconds(Tables.Parameter("RecruitTime", 3600));
            List<JsonObject> characters = new List<JsonObject>();
            foreach (JsonObject gift in Gifts(lottery))
            {
                if (Tables.Int(gift, "GiftKind") == OwnerKind.Character)
                    characters.Add(gift);
            }
            for (int i = Tables.Parameter("RecruitCandidates", 3); i > 0 && characters.Count > 0; i--)
            {
                JsonObject pick = characters[shopRandom.Next(characters.Count)];
                characters.Remove(pick);
                recruit.Candidates.Add(new[] { Tables.Int(pick, "GiftID"), 0 });
            }
            return RecruitReply(player);
        }

        /// <summary>ConnectGacha.RequestRecruitFinishNow: ends the search now for one crystal per started Recruit_acc seconds left (none under one block), as RecruitInfo.FinishNowCrystal counts.</summary>
        JsonObject RecruitFinishNow(Request inRequest)
        {
            Player player = Me(inRequest);
            Recruit recruit = player.Recruit;
            if (recruit.Status != Recruit.Searching)
                throw new ServerError(NotNow, "no search under way");
            int block = Tables.Parameter("Recruit_acc", 180);
            int left = (int)Math.Ceiling(Math.Max(0, (recruit.WorkTime - ShopNow()).TotalSeconds));
            Pay(player, OwnerKind.Crystal, 0, left < block ? 0 : (left + block - 1) / block);
            recruit.Status = Recruit.Interview;
            return RecruitReply(player);
        }

        /// <summary>ConnectGacha.RequestRecruitCancel: drops the search under way.</summary>
        JsonObject RecruitCancel(Request inRequest)
        {
            Player player = Me(inRequest);
            if (player.Recruit.Status != Recruit.Searching)
                throw new ServerError(NotNow, "no search under way");
            player.Recruit.Reset();
            return new JsonObject();
        }

        /// <summary>
        /// InterviewDetailPanel / InterviewListPanel -> ConnectGacha.RequestInverview {index,
        /// action: 0 join, 1 give up}. A candidate the player owns already turns into its
        /// RecruitCount (Recruit_0/1/2 by JoinType) medals either way. One not owned joins for
        /// that many medals, the missing ones paid Recruit_Cost crystals each; given up, nothing.
        /// Answers the medals, the reward and the crystals.
        /// </summary>
        JsonObject RecruitInterview(Request inRequest)
        {
            Player player = Me(inRequest);
            Recruit recruit = player.Recruit;
            int index = Int(inRequest.Body, "index", -1);
            if (recruit.Status != Recruit.Interview || index < 0 || index >= recruit.Candidates.Count || recruit.Candidates[index][1] != 0)
                throw new ServerError(NotNow, "no such candidate waiting");
            int characterId = recruit.Candidates[index][0];
            int medal = Tables.Parameter("MedalTicketId", 20000);
            int medals = Tables.Parameter("Recruit_" + Tables.Int(Tables.Row("Characters", characterId), "JoinType"), 25);
            Reward reward = new Reward(player, ShopNow());
            if (player.Character(characterId) != null)
                reward.Give(OwnerKind.Ticket, medal, medals);
            else if (Int(inRequest.Body, "action") == 0)
            {
                int held = Math.Min(medals, player.Holds(OwnerKind.Ticket, medal));
                Pay(player, OwnerKind.Crystal, 0, (medals - held) * Tables.Parameter("Recruit_Cost", 20));
                player.Change(OwnerKind.Ticket, medal, -held);
                reward.Give(OwnerKind.Character, characterId, 1);
            }
            recruit.Candidates[index][1] = 1;
            return new JsonObject { ["ticket"] = player.TicketJson(medal), ["reward"] = reward.ToJson(), ["crystal"] = player.Crystal };
        }

        JsonObject RecruitReply(Player inPlayer)
        {
            Recruit recruit = inPlayer.Recruit;
            JsonArray candidates = new JsonArray();
            foreach (int[] candidate in recruit.Candidates)
                candidates.Add(new JsonObject { ["id"] = candidate[0], ["status"] = candidate[1] });
            return new JsonObject
            {
                ["crystal"] = inPlayer.Crystal,
                ["recruit_info"] = new JsonObject
                {
                    ["officer"] = recruit.Officer,
                    ["status"] = recruit.Status,
                    ["work_time"] = recruit.Status == Recruit.Searching ? Time(recruit.WorkTime) : string.Empty,
                    ["candidates"] = candidates,
                },
            };
        }
        #endregion

        #region Shop and store
        /// <summary>
        /// ShopCharacterPanel, ShopGoodsPanel, ShopCosplayPanel -> ConnectShop.RequestShopBuy {id}:
        /// buys a Shop product (not a store one) paid as CostUI shows it: its ticket when the
        /// player holds TicketCount, else Price in CostKind. Answers the ticket paid, today's
        /// record of the product (until midnight UTC) and the goods with the new totals.
        /// Refused: a pet or outfit owned already or a daily limit reached (1202), too little to pay.
        /// </summary>
        JsonObject ShopBuy(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = ShopNow();
            JsonObject product = Tables.Row("Shop", Int(inRequest.Body, "id"));
            int shopType = Tables.Int(product, "ShopType");
            if (product == null || Tables.Int(product, "Enable") == 0 || shopType == ShopTypeCrystal)
                throw new ServerError(ErrorCode.BadRequest, "no such product");
            player.ResetShopDay(now);
            int id = Tables.Int(product, "Id");
            int bought;
            player.ShopBought.TryGetValue(id, out bought);
            List<int[]> goods = Goods(product);
            bool owned = goods.Count > 0 && (goods[0][0] == OwnerKind.Character || goods[0][0] == OwnerKind.Cosplay) && player.Holds(goods[0][0], goods[0][1]) > 0;
            if (owned || (Tables.Int(product, "LimitedType") == 1 && bought >= Tables.Int(product, "LimitedCount")))
                throw new ServerError(NotNow, "bought out");

            JsonObject reply = new JsonObject();
            int ticketId = Tables.Int(product, "TicketId");
            int tickets = Tables.Int(product, "TicketCount");
            int kind = CostOwnerKind(Tables.Int(product, "CostKind"));
            if (ticketId > 0 && player.Holds(OwnerKind.Ticket, ticketId) >= tickets)
            {
                Pay(player, OwnerKind.Ticket, ticketId, tickets);
                reply["ticket"] = player.TicketJson(ticketId);
            }
            else
                Pay(player, kind, 0, Tables.Int(product, "Price"));
            player.ShopBought[id] = bought + 1;
            JsonObject reward = new Reward(player, now).GiveAll(goods).ToJson();
            AddTotal(reward, player, kind);
            reply["reward"] = reward;
            reply["record"] = new JsonObject { ["id"] = id, ["count"] = bought + 1, ["time"] = Time(now.Date.AddDays(1)) };
            return reply;
        }

        /// <summary>EShopType.Crystal: store products, bought with real money.</summary>
        const int ShopTypeCrystal = 1;

        /// <summary>IapManager.Intialize -> ConnectIap.RequestIapMenu {platform}: the store products (Shop rows of ShopType Crystal) of the platform, no price rule, the player's monthly cards.</summary>
        JsonObject IapMenu(Request inRequest)
        {
            Player player = Me(inRequest);
            int platform = Int(inRequest.Body, "platform");
            JsonArray menu = new JsonArray();
            foreach (JsonObject product in Tables.Rows("Shop"))
            {
                if (Tables.Int(product, "ShopType") == ShopTypeCrystal && Tables.Int(product, "IapPlatform") == platform)
                    menu.Add(product.DeepClone());
            }
            return new JsonObject { ["menu"] = menu, ["exchange"] = 0, ["vip"] = VipJson(player) };
        }

        /// <summary>
        /// The store agents' BuyProduct -> ConnectIap.RequestIapOrderId {id, platform}: opens an
        /// order for a store product of the platform (can_buy 1 and its id), can_buy 0 for any other.
        /// One purchase is under way at a time: an earlier order left unpaid failed and is closed.
        /// </summary>
        JsonObject IapOrderId(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject product = Tables.Row("Shop", Int(inRequest.Body, "id"));
            if (Tables.Int(product, "ShopType") != ShopTypeCrystal || Tables.Int(product, "IapPlatform") != Int(inRequest.Body, "platform"))
                return new JsonObject { ["id"] = string.Empty, ["can_buy"] = 0 };
            foreach (string open in new List<string>(player.IapOrders.Keys))
            {
                if (!player.IapPaidOrders.Contains(open))
                    player.IapOrders.Remove(open);
            }
            string order = Guid.NewGuid().ToString("N");
            player.IapOrders[order] = Tables.Int(product, "Id");
            return new JsonObject { ["id"] = order, ["can_buy"] = 1 };
        }

        /// <summary>
        /// After the store took the payment: ConnectIap.RequestBehind {product_id, platform}
        /// closes the player's open paid order of that store product id and delivers it
        /// (Player.DeliverIapProduct: the goods by mail, or the monthly card). Refused without a paid order.
        /// </summary>
        JsonObject IapBehind(Request inRequest)
        {
            Player player = Me(inRequest);
            string productId = Str(inRequest.Body, "product_id");
            foreach (KeyValuePair<string, int> order in player.IapOrders)
            {
                JsonObject product = Tables.Row("Shop", order.Value);
                if ((string)product["IapProductId"] != productId || !player.IapPaidOrders.Remove(order.Key))
                    continue;
                player.IapOrders.Remove(order.Key);
                MonthlyCard card = player.DeliverIapProduct(product, ShopNow());
                JsonObject reply = new JsonObject();
                if (card != null)
                    reply["vip"] = CardJson(card);
                return reply;
            }
            throw new ServerError(ErrorCode.BadRequest, "no paid order of " + productId);
        }

        /// <summary>
        /// ShopMonthlyPanel / MonthlyCardUi -> ConnectIap.RequestMonthlyReceive {id}: the daily
        /// reward (the goods of the card's Shop product) of that monthly card, or of every card
        /// when id is 0, that runs and whose reward is ready; the next one is ready after
        /// midnight UTC. Refused when none is ready.
        /// </summary>
        JsonObject MonthlyReceive(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = ShopNow();
            int id = Int(inRequest.Body, "id");
            Reward reward = new Reward(player, now);
            JsonArray vip = new JsonArray();
            foreach (MonthlyCard card in player.MonthlyCards)
            {
                if ((id != 0 && card.Id != id) || now < card.NextReceive || now >= card.Expires)
                    continue;
                foreach (JsonObject product in Tables.Rows("Shop"))
                {
                    if (Tables.Int(product, "MonthlyId") == card.Id)
                        reward.GiveAll(Goods(product));
                }
                card.NextReceive = now.Date.AddDays(1);
                vip.Add(CardJson(card));
            }
            if (vip.Count == 0)
                throw new ServerError(NotNow, "no monthly reward ready");
            return new JsonObject { ["vip"] = vip, ["reward"] = reward.ToJson() };
        }

        /// <summary>The monthly cards as VipData reads them.</summary>
        static JsonArray VipJson(Player inPlayer)
        {
            JsonArray list = new JsonArray();
            foreach (MonthlyCard card in inPlayer.MonthlyCards)
                list.Add(CardJson(card));
            return list;
        }

        static JsonObject CardJson(MonthlyCard inCard)
        {
            return new JsonObject { ["id"] = inCard.Id, ["expired"] = Time(inCard.Expires), ["next_receive"] = Time(inCard.NextReceive) };
        }

        /// <summary>
        /// ShopPresentUI -> ConnectFriend.RequestPresentToFriend {friend_id, id, platform}: pays
        /// the gift product's Price (rounded up) from the crystals bought and puts its goods in the
        /// friend's mail. Refused: not a friend or not a gift product (1202), too few bought crystals.
        /// </summary>
        JsonObject PresentToFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = State.FindPlayer(Str(inRequest.Body, "friend_id"));
            JsonObject product = Tables.Row("Shop", Int(inRequest.Body, "id"));
            if (friend == null || !player.Friends.Contains(friend.PlayerId) || Tables.Int(product, "ShopType") != ShopTypeCrystal)
                throw new ServerError(NotNow, "no such friend or gift");
            int cost = (int)Math.Ceiling(product["Price"] == null ? 0 : product["Price"].GetValue<double>());
            if (player.BuyCrystal < cost)
                throw new ServerError(ErrorCode.NotEnough, "too few crystals bought");
            player.BuyCrystal -= cost;
            player.Change(OwnerKind.Crystal, 0, -cost);
            friend.SendMail(LocalName(product, "LocalizeName"), LocalName(product, "LocalizeDescription"), player.Name, Goods(product), ShopNow());
            return new JsonObject { ["crystal"] = player.Crystal, ["buy_crystal"] = player.BuyCrystal };
        }
        #endregion

        #region Cosplay, toys, decorations
        /// <summary>ShopCosplayPanel -> ConnectCosplay.RequestChangeSkin {character_id, cosplay_id}: the owned character wears the owned outfit made for it (0: its own look).</summary>
        JsonObject MakeUp(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = player.Character(Int(inRequest.Body, "character_id"));
            int cosplay = Int(inRequest.Body, "cosplay_id");
            if (character == null || (cosplay != 0 && (!player.Cosplays.Contains(cosplay) || Tables.Int(Tables.Row("Cosplay", cosplay), "CharacterId") != character.Id)))
                throw new ServerError(NotNow, "this outfit cannot be worn");
            character.Cosplay = cosplay;
            return new JsonObject();
        }

        /// <summary>
        /// ToyPlaceManager -> ConnectInfo.RequestToyPlace {index, id}: puts the owned toy (a
        /// shop item's uuid, on no other slot) on the slot, or empties it for an empty id.
        /// Answers the slot and its buff (no effect until woken).
        /// </summary>
        JsonObject ToyPlace(Request inRequest)
        {
            Player player = Me(inRequest);
            int index = ToyIndex(inRequest);
            string uuid = Str(inRequest.Body, "id");
            JsonObject reply = new JsonObject { ["first"] = false, ["index"] = index };
            if (uuid.Length == 0)
            {
                player.Toys[index] = null;
                return reply;
            }
            OwnedShopItem item = player.ShopItems.Find(x => x.Uuid == uuid);
            if (item == null || Array.Exists(player.Toys, x => x != null && x.Item == item))
                throw new ServerError(NotNow, "no such toy to place");
            player.Toys[index] = new ToyBuff { Item = item };
            reply["buff"] = player.Toys[index].ToJson(index);
            return reply;
        }

        /// <summary>ToyPlaceManager -> ConnectInfo.RequestToyActive {index}: wakes the idle toy for its RechargeCoin; it plays ShopTime seconds. Answers its buff and the coins left.</summary>
        JsonObject ToyWake(Request inRequest)
        {
            Player player = Me(inRequest);
            int index = ToyIndex(inRequest);
            ToyBuff toy = player.Toys[index];
            if (toy == null || toy.Playing)
                throw new ServerError(NotNow, "no idle toy on this slot");
            JsonObject row = Tables.Row("ShopItems", toy.Item.Id);
            Pay(player, OwnerKind.Coin, 0, Tables.Int(row, "RechargeCoin"));
            toy.Playing = true;
            toy.Ends = ShopNow().AddSeconds(Tables.Int(row, "ShopTime"));
            return new JsonObject { ["buff"] = toy.ToJson(index), ["coin"] = player.Coin, ["index"] = index };
        }

        /// <summary>
        /// ToyPlaceManager -> ConnectInfo.RequestToyCollect {index, flag}: collects the output of
        /// a toy that has played out (flag 0), or ends it now (flag 1) for BuildingCost crystals
        /// per started BuildingTime seconds left. The output is ShopValue of the payout kind
        /// EffectValue (1 coin). Answers the kind, its new total and the crystals.
        /// </summary>
        JsonObject ToyReceive(Request inRequest)
        {
            Player player = Me(inRequest);
            int index = ToyIndex(inRequest);
            ToyBuff toy = player.Toys[index];
            int flag = Int(inRequest.Body, "flag");
            DateTime now = ShopNow();
            if (toy == null || !toy.Playing || (flag == 0) != (now >= toy.Ends))
                throw new ServerError(NotNow, "no toy to collect on this slot");
            if (flag != 0)
            {
                int block = Math.Max(1, Tables.Parameter("BuildingTime", 1));
                int left = (int)Math.Ceiling((toy.Ends - now).TotalSeconds);
                Pay(player, OwnerKind.Crystal, 0, (left + block - 1) / block * Tables.Parameter("BuildingCost", 0));
            }
            JsonObject row = Tables.Row("ShopItems", toy.Item.Id);
            int type = Tables.Int(row, "EffectValue");
            if (type == 1)
                player.Coin += Tables.Int(row, "ShopValue");
            toy.Playing = false;
            return new JsonObject { ["index"] = index, ["flag"] = flag, ["crystal"] = player.Crystal, ["type"] = type, ["amount"] = type == 1 ? player.Coin : 0 };
        }

        int ToyIndex(Request inRequest)
        {
            int index = Int(inRequest.Body, "index", -1);
            if (index < 0 || index >= Player.ToySlotCount)
                throw new ServerError(ErrorCode.BadRequest, "no such toy slot");
            return index;
        }

        /// <summary>DecorationPanel -> ConnectShop.RequestDecorationBuy {id}: buys the decoration for its Price in CostKind; answers the new total and the decoration as a reward. Refused when owned already (1202).</summary>
        JsonObject DecorationBuy(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject decoration = Tables.Row("Decoration", Int(inRequest.Body, "id"));
            if (decoration == null || player.Decorations.Contains(Tables.Int(decoration, "Id")))
                throw new ServerError(NotNow, "this decoration cannot be bought");
            int kind = CostOwnerKind(Tables.Int(decoration, "CostKind"));
            Pay(player, kind, 0, Tables.Int(decoration, "Price"));
            player.Decorations.Add(Tables.Int(decoration, "Id"));
            JsonObject reward = new JsonObject { ["decorations"] = new JsonArray(new JsonObject { ["id"] = Tables.Int(decoration, "Id") }) };
            return new JsonObject { ["cost"] = Totals(player, kind), ["reward"] = reward };
        }

        /// <summary>DecorationPanel -> ConnectShop.RequestDecorationApply {id}: puts the owned decoration up in place of its Type's; answers all applied. Refused when not owned (1202).</summary>
        JsonObject DecorationSetup(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject decoration = Tables.Row("Decoration", Int(inRequest.Body, "id"));
            int type = Tables.Int(decoration, "Type", -1);
            if (decoration == null || !player.Decorations.Contains(Tables.Int(decoration, "Id")) || type < 0 || type >= Player.DecorationTypeCount)
                throw new ServerError(NotNow, "this decoration is not owned");
            player.AppliedDecorations[type] = Tables.Int(decoration, "Id");
            return new JsonObject { ["applydecorations"] = player.AppliedDecorationsJson() };
        }
        #endregion

        #region Helpers
        /// <summary>E_CostKind (0 coin, 1 crystal, 2 friend coin) as E_OwnerKind.</summary>
        static int CostOwnerKind(int inCostKind)
        {
            switch (inCostKind)
            {
                case 1: return OwnerKind.Crystal;
                case 2: return OwnerKind.FriendCoin;
                default: return OwnerKind.Coin;
            }
        }

        /// <summary>Takes inAmount of (kind, id) from the player; refused (ErrorCode.NotEnough) when the player holds less.</summary>
        static void Pay(Player inPlayer, int inKind, int inId, int inAmount)
        {
            if (inAmount <= 0)
                return;
            if (inPlayer.Holds(inKind, inId) < inAmount)
                throw new ServerError(ErrorCode.NotEnough, "too little to pay " + inAmount + " of kind " + inKind);
            inPlayer.Change(inKind, inId, -inAmount);
        }

        /// <summary>A reward form that only tells the new total of a value (CostData, a cost's "player").</summary>
        static JsonObject Totals(Player inPlayer, int inKind)
        {
            JsonObject json = new JsonObject { ["info"] = new JsonArray(), ["player"] = new JsonArray() };
            AddTotal(json, inPlayer, inKind);
            return json;
        }

        /// <summary>Puts the value's new total in a reward's "player" list (a price paid in it).</summary>
        static void AddTotal(JsonObject inReward, Player inPlayer, int inKind)
        {
            JsonArray totals = (JsonArray)inReward["player"];
            foreach (JsonNode total in totals)
            {
                if ((int)total[0] == inKind)
                    return;
            }
            totals.Add(new JsonArray(inKind, inPlayer.Holds(inKind)));
        }

        /// <summary>A Shop product's goods as [kind, id, amount].</summary>
        internal static List<int[]> Goods(JsonObject inProduct)
        {
            List<int[]> goods = new List<int[]>();
            if (inProduct != null && inProduct["Goods"] is JsonArray list)
            {
                foreach (JsonNode node in list)
                {
                    JsonObject good = node as JsonObject;
                    goods.Add(new[] { Tables.Int(good, "Kind"), Tables.Int(good, "Id"), Tables.Int(good, "Amount") });
                }
            }
            return goods;
        }

        #endregion
    }
}
