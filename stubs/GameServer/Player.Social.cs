// Stands in for the game server's record of one player's friends, message board, friend chat and guild standing.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>The server's state the player lives in (to find friends by id).</summary>
        public State World;
        /// <summary>The day (UTC) that GiftedToday, ShinedToday, PettedToday and VisitedToday count for.</summary>
        public DateTime SocialDay;
        /// <summary>The friends given a gift today (give_flag), whose pets were shone today (shiny), and the pet actions done today per friend.</summary>
        public readonly List<string> GiftedToday = new List<string>();
        public readonly List<string> ShinedToday = new List<string>();
        public readonly Dictionary<string, List<int>> PettedToday = new Dictionary<string, List<int>>();
        /// <summary>The friends whose pets visited the player's base today (Friend_WhoComing's flag).</summary>
        public readonly List<string> VisitedToday = new List<string>();
        /// <summary>The items friends sent this player as support (Friend_Gift), listed at each battle's start until a battle is won.</summary>
        public readonly List<SupportGift> Supports = new List<SupportGift>();

        /// <summary>The message board: the owner's introduction, how often others visited it, and one message per writer, newest last.</summary>
        public string Introduction = string.Empty;
        public int Popularity;
        public readonly List<BoardMessage> Board = new List<BoardMessage>();

        /// <summary>Friend chat: friend id -> the lines between the two (the same lines are in the friend's record); the last sno read per friend.</summary>
        public readonly Dictionary<string, List<ChatLine>> FriendChats = new Dictionary<string, List<ChatLine>>();
        public readonly Dictionary<string, int> FriendChatRead = new Dictionary<string, int>();

        /// <summary>The guild the player asked to join (null: none); what the player gave to the guild's research; when the player may take the guild's daily reward and donate again.</summary>
        public Guild GuildApply;
        public int GuildDonation;
        public DateTime GuildRewardTime;
        public DateTime GuildProductTime;

        /// <summary>Starts a new day of gifts, shines and pet actions after midnight UTC.</summary>
        public void ResetSocialDay(DateTime inNow)
        {
            if (inNow.Date == SocialDay)
                return;
            SocialDay = inNow.Date;
            GiftedToday.Clear();
            ShinedToday.Clear();
            PettedToday.Clear();
            VisitedToday.Clear();
        }

        /// <summary>The friend row as inViewer sees it: FriendJson, and for a friend whether inViewer gave a gift (give_flag) and shone the pet (shiny) today.</summary>
        public JsonObject FriendJson(Player inViewer)
        {
            JsonObject json = FriendJson();
            inViewer.ResetSocialDay(DateTime.UtcNow);
            json["give_flag"] = inViewer.GiftedToday.Contains(PlayerId) ? 1 : 0;
            json["shiny"] = inViewer.ShinedToday.Contains(PlayerId) ? 1 : 0;
            return json;
        }

        /// <summary>The lines of the chat with this friend (made on first use).</summary>
        public List<ChatLine> ChatWith(string inFriendId)
        {
            List<ChatLine> lines;
            if (!FriendChats.TryGetValue(inFriendId, out lines))
                FriendChats[inFriendId] = lines = new List<ChatLine>();
            return lines;
        }

        partial void SaveSocial(JsonObject inSave, DateTime inNow)
        {
            // The friends as the friend list shows them, so the screens know them from sign-in on.
            JsonArray friends = new JsonArray();
            foreach (string id in Friends)
            {
                Player friend = World == null ? null : World.FindPlayer(id);
                if (friend != null)
                    friends.Add(friend.FriendJson(this));
            }
            inSave["friends"] = friends;
        }
    }

    /// <summary>One message on a player's board (HomepageMessage): who wrote it, the text and when.</summary>
    public class BoardMessage
    {
        public Player From;
        public string Text = string.Empty;
        public DateTime Time;

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["player_id"] = From.PlayerId,
                ["player_name"] = From.Name,
                ["character_id"] = From.Leader,
                ["msg"] = Text,
                ["time"] = new DateTimeOffset(Time).ToUnixTimeMilliseconds().ToString(),
            };
        }
    }

    /// <summary>An item a friend sent as support, as NewBattleCache's SupportItem reads it.</summary>
    public class SupportGift
    {
        public Player From;
        public int ItemId;
        public int Count;
        /// <summary>The mail that brings the same item: one gift gives one item, by the mail or in a battle.</summary>
        public Mail Mail;

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["player_id"] = From.PlayerId,
                ["player_name"] = From.Name,
                ["character_id"] = From.Leader,
                ["item_id"] = ItemId,
                ["count"] = Count,
            };
        }
    }

    /// <summary>A guild's players asking to join, its news and chat lines, and the exp of each research product (GuildItem id).</summary>
    public partial class Guild
    {
        /// <summary>The last guild number given (numbers are never reused).</summary>
        public static int LastId;

        public readonly List<Player> Applicants = new List<Player>();
        public readonly List<GuildLine> News = new List<GuildLine>();
        public readonly Dictionary<int, int> ProductExps = new Dictionary<int, int>();
        int lastSid;

        public int ProductExp(int inProductId)
        {
            int exp;
            return ProductExps.TryGetValue(inProductId, out exp) ? exp : 0;
        }

        /// <summary>How many of the level exps (GuildItem LevelInfo) inExp reached.</summary>
        public static int ProductLevel(List<int> inLevels, int inExp)
        {
            return inLevels.FindAll(x => x <= inExp).Count;
        }

        /// <summary>Adds a line (kind 0 news of inType, 2 chat) with its parameters; the oldest go past Server.GuildNewsKept.</summary>
        public GuildLine AddLine(int inKind, int inType, DateTime inNow, params string[] inParms)
        {
            GuildLine line = new GuildLine { Sid = ++lastSid, Kind = inKind, Type = inType, Time = inNow };
            for (int i = 0; i < inParms.Length && i < line.Parms.Length; i++)
                line.Parms[i] = inParms[i];
            News.Add(line);
            if (News.Count > Server.GuildNewsKept)
                News.RemoveAt(0);
            return line;
        }

        public GuildLine AddNews(int inType, DateTime inNow, params string[] inParms)
        {
            return AddLine(State.KindNews, inType, inNow, inParms);
        }
    }

    /// <summary>One line of a guild's news or chat, as GuildNews reads it.</summary>
    public class GuildLine
    {
        public int Sid;
        public int Kind;
        public int Type;
        public DateTime Time;
        public readonly string[] Parms = { string.Empty, string.Empty, string.Empty, string.Empty };

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["type"] = Type,
                ["parm_0"] = Parms[0],
                ["parm_1"] = Parms[1],
                ["parm_2"] = Parms[2],
                ["parm_3"] = Parms[3],
                ["sid"] = Sid,
                ["kind"] = Kind,
                ["time"] = Time.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
            };
        }
    }
}
