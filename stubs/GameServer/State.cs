// Stands in for the game server's database: accounts, their sessions, one player record each, and the shared world chat, all in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A publisher account (keyed on the SDK's user token) with its recovery pair and its player on this server.</summary>
    public class Account
    {
        /// <summary>What the SDK signs in with (the local account id of the SDK stand-in).</summary>
        public string Key;
        /// <summary>The account id and password of the recovery pair (user/checkFast), sent back in "secret".</summary>
        public string FastAccount;
        public string FastPassword;
        /// <summary>Null until a team is created.</summary>
        public Player Player;
        /// <summary>The game server this account's team is on (State.ServerNames, from 1); the account on another server has Main, the one the SDK signs in with.</summary>
        public int Server = 1;
        public Account Main;
    }

    /// <summary>One chat line (world chat or system message), as ChatNetworkData reads it.</summary>
    public class ChatLine
    {
        public int Sno;
        public int Kind;
        public DateTime Time;
        public string Message = string.Empty;
        public Player From;

        public JsonObject ToJson()
        {
            JsonObject json = new JsonObject
            {
                ["sno"] = Sno,
                ["kind"] = Kind,
                ["time"] = Time.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["msg"] = Message,
                ["player_id"] = From == null ? string.Empty : From.PlayerId,
                ["player_name"] = From == null ? string.Empty : From.Name,
            };
            if (From != null)
                json["info"] = From.AvatarJson();
            return json;
        }
    }

    /// <summary>A guild (the client's GuildNetworkData): its number (cute_id, never 0: 0 is "no guild"), name, level, flag, members (the first is the leader) and announcement.</summary>
    public partial class Guild
    {
        public int Id;
        public string Name = string.Empty;
        public int Level = 1;
        public int FlagType;
        public int FlagColor;
        public DateTime Created;
        public readonly List<Player> Members = new List<Player>();
        public string Announce = string.Empty;
        public DateTime AnnounceEdited;

        public Player Leader { get { return Members.Count > 0 ? Members[0] : null; } }
    }

    public class State
    {
        /// <summary>The game servers that the server list offers: number (num) 1, 2.. and name (id). Each keeps its own teams.</summary>
        public const int ServerNumber = 1;
        public const string ServerName = "Local";
        public static readonly string[] ServerNames = { ServerName, "Local 2" };

        /// <summary>Chat kinds (the client's eChatKind): 0 news (system message), 2 world chat.</summary>
        public const int KindNews = 0;
        public const int KindChat = 2;

        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly Random random = new Random();
        /// <summary>Player ids are nine digits: the friend pages refuse any other id.</summary>
        int lastPlayerNumber = 100000000;
        int lastAccountNumber;
        int lastChatSno;

        public readonly List<ChatLine> WorldChat = new List<ChatLine>();
        public readonly List<ChatLine> SystemMessages = new List<ChatLine>();

        /// <summary>The account with this key, made on its first sign-in.</summary>
        public Account GetAccount(string inKey)
        {
            Account account;
            if (!accounts.TryGetValue(inKey, out account))
            {
                account = new Account
                {
                    Key = inKey,
                    FastAccount = "A" + (++lastAccountNumber).ToString("000000"),
                    FastPassword = RandomText(8),
                };
                accounts[inKey] = account;
            }
            return account;
        }

        /// <summary>The account of inAccount on game server inServer (made on its first use there); null for none.</summary>
        public Account OnServer(Account inAccount, int inServer)
        {
            if (inAccount == null || inServer == inAccount.Server)
                return inAccount;
            Account main = inAccount.Main ?? inAccount;
            if (inServer <= 1)
                return main;
            string key = main.Key + "@" + inServer;
            Account account;
            if (!accounts.TryGetValue(key, out account))
                accounts[key] = account = new Account { Key = key, Server = inServer, Main = main };
            return account;
        }

        public Account FindFastAccount(string inAccount, string inPassword)
        {
            if (string.IsNullOrEmpty(inAccount))
                return null;
            foreach (Account account in accounts.Values)
                if (account.Main == null && account.FastAccount == inAccount && account.FastPassword == inPassword)
                    return account;
            return null;
        }

        /// <summary>A new session token for the account; earlier ones stay valid.</summary>
        public string OpenSession(Account inAccount)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = inAccount;
            return token;
        }

        public Account FindSession(string inToken)
        {
            Account account;
            return !string.IsNullOrEmpty(inToken) && sessions.TryGetValue(inToken, out account) ? account : null;
        }

        public bool NameTaken(string inName)
        {
            foreach (Account account in accounts.Values)
                if (account.Player != null && string.Equals(account.Player.Name, inName, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        public Player FindPlayer(string inPlayerId)
        {
            foreach (Account account in accounts.Values)
                if (account.Player != null && account.Player.PlayerId == inPlayerId)
                    return account.Player;
            return null;
        }

        /// <summary>Every player on this server.</summary>
        public IEnumerable<Player> Players()
        {
            foreach (Account account in accounts.Values)
                if (account.Player != null)
                    yield return account.Player;
        }

        /// <summary>The players of game server inServer (State.ServerNames, from 1).</summary>
        public IEnumerable<Player> Players(int inServer)
        {
            foreach (Account account in accounts.Values)
                if (account.Player != null && account.Server == inServer)
                    yield return account.Player;
        }

        public Player CreatePlayer(Account inAccount, string inName, int inGender, int inAvatar, DateTime inNow)
        {
            lastPlayerNumber++;
            inAccount.Player = new Player(lastPlayerNumber.ToString(), inName, inGender, inAvatar, RandomText(8), inNow);
            inAccount.Player.World = this;
            return inAccount.Player;
        }

        public ChatLine AddChat(List<ChatLine> inList, int inKind, Player inFrom, string inMessage, DateTime inNow)
        {
            ChatLine line = new ChatLine { Sno = ++lastChatSno, Kind = inKind, Time = inNow, Message = inMessage, From = inFrom };
            inList.Add(line);
            return line;
        }

        string RandomText(int inLength)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] text = new char[inLength];
            for (int i = 0; i < inLength; i++)
                text[i] = letters[random.Next(letters.Length)];
            return new string(text);
        }
    }
}
