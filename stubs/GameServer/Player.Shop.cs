// Stands in for the shop's part of a player's record: purchase records, tickets bought, monthly cards and store orders, the recruit, the toys and their slots, the decorations.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>How many toy slots the pet room has (ToyPlaceManager.MaxToyPlaceCount).</summary>
        public const int ToySlotCount = 4;
        /// <summary>Decoration types the room shows (DecorationManager.TypeCount).</summary>
        public const int DecorationTypeCount = 2;

        /// <summary>Shop products bought today (Shop id -> count); ShopDay is the day (UTC) they count for.</summary>
        public readonly Dictionary<int, int> ShopBought = new Dictionary<int, int>();
        public DateTime ShopDay;
        /// <summary>How many times each ticket was bought (unitTicket.buy_count sets its next price).</summary>
        public readonly Dictionary<int, int> TicketBuys = new Dictionary<int, int>();
        /// <summary>Monthly cards held.</summary>
        public readonly List<MonthlyCard> MonthlyCards = new List<MonthlyCard>();
        /// <summary>Store orders opened by iapb/orderid and not yet delivered: order id -> Shop id.</summary>
        public readonly Dictionary<string, int> IapOrders = new Dictionary<string, int>();
        /// <summary>The open store orders whose payment went through; only a test's own call marks one (the store answers unpaid).</summary>
        public readonly HashSet<string> IapPaidOrders = new HashSet<string>();
        public readonly Recruit Recruit = new Recruit();
        /// <summary>The shop items (toys) owned.</summary>
        public readonly List<OwnedShopItem> ShopItems = new List<OwnedShopItem>();
        /// <summary>The toy on each slot (null: empty) and its buff.</summary>
        public readonly ToyBuff[] Toys = new ToyBuff[ToySlotCount];
        /// <summary>The decorations owned, and the one applied per type (0: the default).</summary>
        public readonly List<int> Decorations = new List<int>();
        public readonly int[] AppliedDecorations = new int[DecorationTypeCount];

        /// <summary>Forgets yesterday's shop purchases after midnight UTC.</summary>
        public void ResetShopDay(DateTime inNow)
        {
            if (inNow.Date == ShopDay)
                return;
            ShopDay = inNow.Date;
            ShopBought.Clear();
        }

        /// <summary>The ticket as TicketData reads it: its count and how many times it was bought.</summary>
        public JsonObject TicketJson(int inTicketId)
        {
            int bought;
            TicketBuys.TryGetValue(inTicketId, out bought);
            return new JsonObject { ["ticket_id"] = inTicketId, ["ticket_count"] = Holds(OwnerKind.Ticket, inTicketId), ["buy_count"] = bought };
        }

        /// <summary>Gives inCount new shop items of the id; returns them.</summary>
        public List<OwnedShopItem> AddShopItems(int inId, int inCount)
        {
            List<OwnedShopItem> added = new List<OwnedShopItem>();
            for (int i = 0; i < inCount; i++)
                added.Add(new OwnedShopItem { Id = inId });
            ShopItems.AddRange(added);
            return added;
        }

        /// <summary>
        /// Delivers a store product bought with real money (the Shop row): its goods go to the
        /// mailbox; a monthly card is held for MonthlyDays more, its first day's reward ready.
        /// </summary>
        public MonthlyCard DeliverIapProduct(JsonObject inProduct, DateTime inNow)
        {
            List<int[]> gift = Server.Goods(inProduct);
            string name = Server.LocalName(inProduct, "LocalizeName");
            int monthlyId = Tables.Int(inProduct, "MonthlyId");
            if (monthlyId <= 0)
            {
                SendMail(name, Server.LocalName(inProduct, "LocalizeDescription"), string.Empty, gift, inNow);
                return null;
            }
            MonthlyCard card = MonthlyCards.Find(x => x.Id == monthlyId);
            if (card == null)
            {
                card = new MonthlyCard { Id = monthlyId, Expires = inNow, NextReceive = inNow };
                MonthlyCards.Add(card);
            }
            card.Expires = (card.Expires > inNow ? card.Expires : inNow).AddDays(Tables.Int(inProduct, "MonthlyDays", 30));
            return card;
        }

        partial void SaveShop(JsonObject inSave, DateTime inNow)
        {
            JsonArray shopItems = new JsonArray();
            foreach (OwnedShopItem item in ShopItems)
                shopItems.Add(item.ToJson());
            inSave["shopitems"] = shopItems;
            JsonArray tickets = new JsonArray();
            foreach (int id in Tickets.Keys)
                tickets.Add(TicketJson(id));
            inSave["ticket"] = tickets;
            JsonArray toys = new JsonArray();
            for (int i = 0; i < Toys.Length; i++)
            {
                if (Toys[i] != null)
                    toys.Add(new JsonObject { ["index"] = i, ["id"] = Toys[i].Item.Uuid, ["buff"] = Toys[i].ToJson(i) });
            }
            inSave["toy"] = toys;
            inSave["applydecorations"] = AppliedDecorationsJson();
            inSave["decorations"] = new JsonArray(Decorations.ConvertAll(x => (JsonNode)new JsonObject { ["id"] = x }).ToArray());
        }

        /// <summary>The decoration applied per type (0: the default), as ResponseDecorationApply.applydecorations.</summary>
        public JsonArray AppliedDecorationsJson()
        {
            return new JsonArray(Array.ConvertAll(AppliedDecorations, x => (JsonNode)x));
        }
    }

    /// <summary>A monthly card: its MonthlyId, when it runs out and when its daily reward can next be taken.</summary>
    public class MonthlyCard
    {
        public int Id;
        public DateTime Expires;
        public DateTime NextReceive;
    }

    /// <summary>
    /// The recruit (RecruitInfo): the scout, the status (0 none, 1 searching, 2 interview), when
    /// the search ends, and the candidates found [character id, status: 0 waiting, 1 done].
    /// </summary>
    public class Recruit
    {
        public const int None = 0;
        public const int Searching = 1;
        public const int Interview = 2;

        public int Officer;
        public int Status;
        public DateTime WorkTime;
        public readonly List<int[]> Candidates = new List<int[]>();

        public void Reset()
        {
            Officer = 0;
            Status = None;
            WorkTime = default(DateTime);
            Candidates.Clear();
        }
    }

    /// <summary>A shop item owned (ShopItemData).</summary>
    public class OwnedShopItem
    {
        public readonly string Uuid = Guid.NewGuid().ToString("N");
        public int Id;

        public JsonObject ToJson()
        {
            return new JsonObject { ["shopitem_id"] = Id, ["shopitem_uuid"] = Uuid, ["shopitem_count"] = 1 };
        }
    }

    /// <summary>
    /// A toy on a slot and its buff (BuffData): the ShopItems row, and while it plays
    /// (woken) when it ends. Kind 0 pays out; type 0 waits to be collected when it ends.
    /// </summary>
    public class ToyBuff
    {
        public OwnedShopItem Item;
        public bool Playing;
        public DateTime Ends;

        public JsonObject ToJson(int inIndex)
        {
            JsonObject row = Tables.Row("ShopItems", Item.Id);
            JsonObject buff = new JsonObject { ["buff_kind"] = 0, ["buff_type"] = 0 };
            if (Playing)
                buff["buff_effect"] = new JsonObject
                {
                    ["time"] = new DateTimeOffset(DateTime.SpecifyKind(Ends, DateTimeKind.Utc)).ToUnixTimeMilliseconds().ToString(),
                    ["value"] = Tables.Int(row, "ShopValue"),
                    ["shopitem_id"] = Item.Id,
                    ["toyplace"] = inIndex,
                };
            return buff;
        }
    }
}
