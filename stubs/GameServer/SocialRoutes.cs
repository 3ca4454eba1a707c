// Stands in for the game server's answers to the friend, message-board, friend-chat and guild requests (ConnectFriend, ConnectHomepage, ConnectChat, ConnectGuild).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Refusals of this area (the client shows the text Server_&lt;code&gt;).</summary>
        public const int NotFound = 1101;
        public const int ListFull = 1102;
        public const int AlreadyDone = 1103;
        public const int NoRight = 1104;
        public const int NotYet = 1106;
        public const int GuildNameRefused = 1107;

        /// <summary>Messages one board page holds (homepage/info is page 1).</summary>
        public const int BoardPage = 10;
        /// <summary>Guild news and chat lines that one getNews keeps.</summary>
        public const int GuildNewsKept = 50;

        partial void AddSocialRoutes()
        {
            Route("Friend/Friend_SearchList", SearchFriends);
            Route("Friend/Friend_Find", FindFriend);
            Route("Friend/Friend_Ask", AskFriend);
            Route("Friend/Friend_Agree", AgreeFriend);
            Route("Friend/Friend_Disagree", DisagreeFriend);
            Route("Friend/Friend_Del", DeleteFriend);
            Route("Friend/Friend_Gift", GiftFriends);
            Route("Friend/Friend_Visit", VisitFriend);
            Route("Friend/Friend_Shiny", ShineFriendPet);
            Route("Friend/Friend_Omiyage", PetFriendPet);

            Route("homepage/info", BoardInfo);
            Route("homepage/getLeavemessage", BoardPageOf);
            Route("homepage/leavemessage", LeaveMessage);
            Route("homepage/setintroduction", SetIntroduction);
            Route("homepage/DelLeaveMessage", DeleteBoardMessage);
            Route("homepage/delMyLeaveMessage", DeleteMyMessage);

            Route("chat/getFriendChat", GetFriendChat);
            Route("chat/friendChat", SendFriendChat);
            Route("chat/haveNewFriendChat", NewFriendChats);

            Route("guild/founded", FoundGuild);
            Route("guild/searchGuild", SearchGuilds);
            Route("guild/getPetitionGuild", OpenGuilds);
            Route("guild/register", RegisterGuild);
            Route("guild/getGuildMember", GuildMembers);
            Route("guild/getRegisterMember", GuildRegisters);
            Route("guild/agreeRegister", AgreeRegister);
            Route("guild/refuseRegister", RefuseRegister);
            Route("guild/kick", KickMember);
            Route("guild/editMemberLv", EditMemberLevel);
            Route("guild/resignation", Resign);
            Route("guild/leave", LeaveGuild);
            Route("guild/getNews", GuildNewsOf);
            Route("guild/Chat", GuildChat);
            Route("guild/updAnnounceMsg", UpdateAnnounce);
            Route("guild/getProduct", GuildProducts);
            Route("guild/donations", Donate);
            Route("Guild/Guild_Reward", GuildReward);
        }

        /// <summary>Posts a system message (the operator's news): the news ticker (info/systemMsg) and the world chat show it.</summary>
        public void PostNews(string inText)
        {
            if (inText.Length == 0)
                return;
            lock (gate)
                State.AddChat(State.SystemMessages, State.KindNews, null, inText, DateTime.UtcNow);
            Write("news " + inText);
        }

        #region Friends
        /// <summary>The other player of this id; NotFound when there is none or it is the player.</summary>
        Player Other(Player inPlayer, string inId)
        {
            Player other = State.FindPlayer(inId);
            if (other == null || other == inPlayer)
                throw new ServerError(NotFound, "no such player " + inId);
            return other;
        }

        /// <summary>The friend of this id; NotFound when the player has no such friend.</summary>
        Player FriendOf(Player inPlayer, string inId)
        {
            Player friend = State.FindPlayer(inId);
            if (friend == null || !inPlayer.Friends.Contains(inId))
                throw new ServerError(NotFound, "no such friend " + inId);
            return friend;
        }

        /// <summary>SearchFriendPage: "search" {list: up to FriendSearchCount players of the request's game server who are not friends yet, newest sign-in first; time: when the list may be refreshed, ms since 1970 (Parameter FriendSearchRefresh seconds)}.</summary>
        JsonObject SearchFriends(Request inRequest)
        {
            Player player = Me(inRequest);
            List<Player> players = new List<Player>();
            foreach (Player other in State.Players(inRequest.Server))
            {
                if (other != player && !player.Friends.Contains(other.PlayerId))
                    players.Add(other);
            }
            players.Sort((a, b) => b.LastLogin.CompareTo(a.LastLogin));
            JsonArray list = new JsonArray();
            for (int i = 0; i < players.Count && i < FriendSearchCount; i++)
                list.Add(players[i].FriendJson());
            long next = new DateTimeOffset(DateTime.UtcNow.AddSeconds(Tables.Parameter("FriendSearchRefresh", 60))).ToUnixTimeMilliseconds();
            return new JsonObject { ["search"] = new JsonObject { ["list"] = list, ["time"] = next.ToString() } };
        }

        /// <summary>SearchFriendPage by id {id}: "info", the player's friend row; an empty player_name when no such player.</summary>
        JsonObject FindFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            Player other = State.FindPlayer(Str(inRequest.Body, "id"));
            if (other == null || other == player)
                return new JsonObject { ["info"] = new JsonObject { ["playerinfo"] = new JsonObject { ["player_name"] = string.Empty } } };
            return new JsonObject { ["info"] = other.FriendJson() };
        }

        /// <summary>
        /// FriendHelper.SendAskFriendToServer {friend_id}: puts the player among the other's
        /// requests (once). Refused: no such player (1101), already friends (1103), the player's
        /// friends or the other's requests (Parameter FriendInviteMax) full (1102).
        /// </summary>
        JsonObject AskFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            Player other = Other(player, Str(inRequest.Body, "friend_id"));
            if (player.Friends.Contains(other.PlayerId))
                throw new ServerError(AlreadyDone, "already friends");
            if (player.Friends.Count >= player.FriendSlot)
                throw new ServerError(ListFull, "friend list full");
            if (!other.FriendAsks.Contains(player.PlayerId))
            {
                if (other.FriendAsks.Count >= Tables.Parameter("FriendInviteMax", 20))
                    throw new ServerError(ListFull, "the other's requests are full");
                other.FriendAsks.Add(player.PlayerId);
            }
            return new JsonObject();
        }

        /// <summary>The requests that a Friend_Agree/Friend_Disagree body names: action 0 the one "id" (when it asked), action 1 all.</summary>
        static List<string> Asks(Player inPlayer, JsonObject inBody)
        {
            if (Int(inBody, "action") == 1)
                return new List<string>(inPlayer.FriendAsks);
            List<string> ids = new List<string>();
            string id = Str(inBody, "id");
            if (inPlayer.FriendAsks.Contains(id))
                ids.Add(id);
            return ids;
        }

        /// <summary>NoticeFriendPage accept {action, id}: the askers become friends of the player and the player theirs, while both have room; "list" the ids that did. Refused when the player's list is full (1102).</summary>
        JsonObject AgreeFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            if (player.Friends.Count >= player.FriendSlot)
                throw new ServerError(ListFull, "friend list full");
            JsonArray list = new JsonArray();
            foreach (string id in Asks(player, inRequest.Body))
            {
                Player other = State.FindPlayer(id);
                player.FriendAsks.Remove(id);
                if (other == null || player.Friends.Count >= player.FriendSlot || other.Friends.Count >= other.FriendSlot)
                    continue;
                other.FriendAsks.Remove(player.PlayerId);
                if (!player.Friends.Contains(id))
                    player.Friends.Add(id);
                if (!other.Friends.Contains(player.PlayerId))
                    other.Friends.Add(player.PlayerId);
                list.Add(id);
            }
            return new JsonObject { ["list"] = list };
        }

        /// <summary>NoticeFriendPage refuse {action, id}: drops the requests; "list" the ids dropped.</summary>
        JsonObject DisagreeFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonArray list = new JsonArray();
            foreach (string id in Asks(player, inRequest.Body))
            {
                player.FriendAsks.Remove(id);
                list.Add(id);
            }
            return new JsonObject { ["list"] = list };
        }

        /// <summary>MyFriendPage delete {id}: the two are friends no more. Refused when not a friend (1101).</summary>
        JsonObject DeleteFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            player.Friends.Remove(friend.PlayerId);
            friend.Friends.Remove(player.PlayerId);
            return new JsonObject();
        }

        /// <summary>
        /// MyFriendPage and ItemSupportPanel {action, list, item_id}: one of the item to each friend
        /// named (action 0) or to every friend (action 1) not given one today, while the player
        /// holds the item; each friend gets it by mail, and as support listed at its next battles
        /// (Battle_NewBegin "support") while the mail is not taken. Answers "list" the friends
        /// given to, "item" {id, surplusNum} what is left, and "reward": Parameter FriendGiftPoint
        /// friend coins per gift. Refused when the player holds none of the item (1404).
        /// </summary>
        JsonObject GiftFriends(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            player.ResetSocialDay(now);
            int itemId = Int(inRequest.Body, "item_id");
            if (player.Holds(OwnerKind.Item, itemId) <= 0)
                throw new ServerError(ErrorCode.NotEnough, "no item " + itemId);

            List<string> ids = new List<string>();
            if (Int(inRequest.Body, "action") == 1)
                ids.AddRange(player.Friends);
            else if (inRequest.Body["list"] is JsonArray named)
            {
                foreach (JsonNode node in named)
                    ids.Add(node == null ? string.Empty : node.ToString());
            }

            JsonArray list = new JsonArray();
            Reward reward = new Reward(player, now);
            foreach (string id in ids)
            {
                Player friend = State.FindPlayer(id);
                if (friend == null || !player.Friends.Contains(id) || player.GiftedToday.Contains(id) || player.Holds(OwnerKind.Item, itemId) <= 0)
                    continue;
                player.Change(OwnerKind.Item, itemId, -1);
                player.GiftedToday.Add(id);
                Mail mail = friend.SendMail(Text("Mail_FriendGiftTitle"), string.Format(Text("Mail_FriendGiftContent"), player.Name), player.Name, new[] { new[] { OwnerKind.Item, itemId, 1 } }, now);
                friend.Supports.Add(new SupportGift { From = player, ItemId = itemId, Count = 1, Mail = mail });
                reward.Give(OwnerKind.FriendCoin, 0, Tables.Parameter("FriendGiftPoint", 5));
                list.Add(id);
            }
            JsonObject reply = new JsonObject
            {
                ["list"] = list,
                ["item"] = new JsonObject { ["id"] = itemId, ["surplusNum"] = player.Holds(OwnerKind.Item, itemId) },
            };
            if (!reward.IsEmpty)
                reply["reward"] = reward.ToJson();
            return reply;
        }

        /// <summary>
        /// FriendInteractivePanel / FriendPetRoomPanel {id}: the friend's room, the characters of
        /// the friend's team in use {id, cosplay}, its toys {index (the slot), id (the ShopItems row)} and its applied decorations.
        /// The visit counts to the friend's popularity.
        /// </summary>
        JsonObject VisitFriend(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            friend.Popularity++;
            JsonArray characters = new JsonArray();
            foreach (int id in friend.Teams[friend.TeamIndex])
            {
                OwnedCharacter character = friend.Character(id);
                if (character != null)
                    characters.Add(new JsonObject { ["id"] = id, ["cosplay"] = character.Cosplay });
            }
            JsonArray toys = new JsonArray();
            for (int i = 0; i < friend.Toys.Length; i++)
            {
                if (friend.Toys[i] != null)
                    toys.Add(new JsonObject { ["index"] = i, ["id"] = friend.Toys[i].Item.Id });
            }
            return new JsonObject
            {
                ["character"] = characters,
                ["toy"] = toys,
                ["applydecorations"] = friend.AppliedDecorationsJson(),
            };
        }

        /// <summary>FriendPetRoomPanel's event button {id}: shines the friend's pet, once a day per friend: "reward" Parameter FriendShinyPoint friend coins. Refused when done today (1103).</summary>
        JsonObject ShineFriendPet(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            DateTime now = DateTime.UtcNow;
            player.ResetSocialDay(now);
            if (player.ShinedToday.Contains(friend.PlayerId))
                throw new ServerError(AlreadyDone, "shone today");
            player.ShinedToday.Add(friend.PlayerId);
            Reward reward = new Reward(player, now).Give(OwnerKind.FriendCoin, 0, Tables.Parameter("FriendShinyPoint", 10));
            return new JsonObject { ["reward"] = reward.ToJson() };
        }

        /// <summary>PetInteractivePanel {id, type} (EInteractiveAction): the action done to the friend's pet, each once a day per friend. Refused when done today (1103).</summary>
        JsonObject PetFriendPet(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            player.ResetSocialDay(DateTime.UtcNow);
            int type = Int(inRequest.Body, "type");
            List<int> done;
            if (!player.PettedToday.TryGetValue(friend.PlayerId, out done))
                player.PettedToday[friend.PlayerId] = done = new List<int>();
            if (done.Contains(type))
                throw new ServerError(AlreadyDone, "done today");
            done.Add(type);
            return new JsonObject { ["type"] = type };
        }
        #endregion

        #region Message board
        /// <summary>The board owner a request names by "id" (the player when empty).</summary>
        Player BoardOwner(Player inPlayer, JsonObject inBody)
        {
            string id = Str(inBody, "id");
            return id.Length == 0 ? inPlayer : Other(inPlayer, id);
        }

        /// <summary>One page (from 1) of a board's messages, newest first.</summary>
        static JsonArray BoardMessages(Player inOwner, int inPage)
        {
            List<BoardMessage> messages = new List<BoardMessage>(inOwner.Board);
            messages.Sort((a, b) => b.Time.CompareTo(a.Time));
            JsonArray list = new JsonArray();
            for (int i = (Math.Max(1, inPage) - 1) * BoardPage; i < messages.Count && list.Count < BoardPage; i++)
                list.Add(messages[i].ToJson());
            return list;
        }

        static JsonObject BoardHead(Player inOwner)
        {
            return new JsonObject { ["popularity"] = inOwner.Popularity, ["introduction"] = inOwner.Introduction };
        }

        /// <summary>FriendMessageBoardIconPanel {id?}: the board of id (the player's own without one): "info" {popularity, introduction} and "msg", the first page.</summary>
        JsonObject BoardInfo(Request inRequest)
        {
            Player owner = BoardOwner(Me(inRequest), inRequest.Body);
            return new JsonObject { ["info"] = BoardHead(owner), ["msg"] = BoardMessages(owner, 1) };
        }

        /// <summary>FriendBoardPanel's older messages {id, page}: "msg" of that page.</summary>
        JsonObject BoardPageOf(Request inRequest)
        {
            Player owner = BoardOwner(Me(inRequest), inRequest.Body);
            return new JsonObject { ["info"] = BoardHead(owner), ["msg"] = BoardMessages(owner, Int(inRequest.Body, "page", 1)) };
        }

        /// <summary>FriendBoardPanel post {msg, id}: the player's one message on the other's board (a new one replaces it). Refused: empty text or the player's own board (1001).</summary>
        JsonObject LeaveMessage(Request inRequest)
        {
            Player player = Me(inRequest);
            Player owner = Other(player, Str(inRequest.Body, "id"));
            string text = Str(inRequest.Body, "msg").Trim();
            if (text.Length == 0)
                throw new ServerError(ErrorCode.BadRequest, "empty message");
            owner.Board.RemoveAll(x => x.From == player);
            owner.Board.Add(new BoardMessage { From = player, Text = text, Time = DateTime.UtcNow });
            return new JsonObject();
        }

        /// <summary>FriendBoardPanel's introduction {msg}: "info" with the new introduction.</summary>
        JsonObject SetIntroduction(Request inRequest)
        {
            Player player = Me(inRequest);
            player.Introduction = Str(inRequest.Body, "msg").Trim();
            return new JsonObject { ["info"] = BoardHead(player) };
        }

        /// <summary>FriendBoardPanel, the owner deletes {id}: the message of that writer on the player's board. Refused when there is none (1101).</summary>
        JsonObject DeleteBoardMessage(Request inRequest)
        {
            Player player = Me(inRequest);
            string writer = Str(inRequest.Body, "id");
            if (player.Board.RemoveAll(x => x.From.PlayerId == writer) == 0)
                throw new ServerError(NotFound, "no message of " + writer);
            return new JsonObject();
        }

        /// <summary>FriendBoardPanel, a visitor deletes {id}: the player's own message on that owner's board. Refused when there is none (1101).</summary>
        JsonObject DeleteMyMessage(Request inRequest)
        {
            Player player = Me(inRequest);
            Player owner = Other(player, Str(inRequest.Body, "id"));
            if (owner.Board.RemoveAll(x => x.From == player) == 0)
                throw new ServerError(NotFound, "no message on " + owner.PlayerId);
            return new JsonObject();
        }
        #endregion

        #region Friend chat
        /// <summary>ChatFriendChannel {id, sno}: the lines with that friend after sno (kind 3) and the last sno; they count as read.</summary>
        JsonObject GetFriendChat(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            int after = Int(inRequest.Body, "sno");
            JsonArray chats = new JsonArray();
            int last = after;
            foreach (ChatLine line in player.ChatWith(friend.PlayerId))
            {
                if (line.Sno <= after)
                    continue;
                chats.Add(line.ToJson());
                last = Math.Max(last, line.Sno);
            }
            int read;
            player.FriendChatRead.TryGetValue(friend.PlayerId, out read);
            player.FriendChatRead[friend.PlayerId] = Math.Max(read, last);
            return new JsonObject { ["chats"] = chats, ["last_sno"] = last };
        }

        /// <summary>ChatFriendChannel send {id, msg}: the line goes to both; answers its time and sno. Refused: empty text (1001), not a friend (1101).</summary>
        JsonObject SendFriendChat(Request inRequest)
        {
            Player player = Me(inRequest);
            Player friend = FriendOf(player, Str(inRequest.Body, "id"));
            string message = Str(inRequest.Body, "msg").Trim();
            if (message.Length == 0)
                throw new ServerError(ErrorCode.BadRequest, "empty message");
            ChatLine line = State.AddChat(player.ChatWith(friend.PlayerId), FriendChatKind, player, message, DateTime.UtcNow);
            friend.ChatWith(player.PlayerId).Add(line);
            player.FriendChatRead[friend.PlayerId] = line.Sno;
            return new JsonObject { ["time"] = Time(line.Time), ["sno"] = line.Sno };
        }

        /// <summary>Chat kind of friend lines (eChatKind.FriendChat).</summary>
        public const int FriendChatKind = 3;

        /// <summary>ChatFriendChannel: "newChats", the names of the friends who wrote lines the player has not read.</summary>
        JsonObject NewFriendChats(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonArray names = new JsonArray();
            foreach (KeyValuePair<string, List<ChatLine>> chat in player.FriendChats)
            {
                int read;
                player.FriendChatRead.TryGetValue(chat.Key, out read);
                Player friend = State.FindPlayer(chat.Key);
                if (friend != null && chat.Value.Exists(x => x.From == friend && x.Sno > read))
                    names.Add(friend.Name);
            }
            return new JsonObject { ["newChats"] = names };
        }
        #endregion

        #region Guild
        /// <summary>Every guild with members.</summary>
        List<Guild> Guilds()
        {
            List<Guild> guilds = new List<Guild>();
            foreach (Player player in State.Players())
            {
                if (player.Guild != null && !guilds.Contains(player.Guild))
                    guilds.Add(player.Guild);
            }
            guilds.Sort((a, b) => a.Id.CompareTo(b.Id));
            return guilds;
        }

        /// <summary>A guild as GuildNetworkData reads it (cute_id 0 and empty fields for none).</summary>
        static JsonObject GuildJson(Guild inGuild)
        {
            Player leader = inGuild == null ? null : inGuild.Leader;
            string newest = inGuild == null || inGuild.Members.Count == 0 ? string.Empty : inGuild.Members[inGuild.Members.Count - 1].Name;
            return new JsonObject
            {
                ["cute_id"] = inGuild == null ? 0 : inGuild.Id,
                ["cute_name"] = inGuild == null ? string.Empty : inGuild.Name,
                ["cute_lv"] = inGuild == null ? 0 : inGuild.Level,
                ["leader_name"] = leader == null ? string.Empty : leader.Name,
                ["leader_uuid"] = leader == null ? string.Empty : leader.PlayerId,
                ["flag_type"] = inGuild == null ? 0 : inGuild.FlagType,
                ["flag_color"] = inGuild == null ? 0 : inGuild.FlagColor,
                ["member_count"] = inGuild == null ? 0 : inGuild.Members.Count,
                ["createtime"] = inGuild == null ? string.Empty : Time(inGuild.Created),
                ["announce_message"] = inGuild == null ? string.Empty : inGuild.Announce,
                ["last_edit_announce_time"] = inGuild == null || inGuild.Announce.Length == 0 ? string.Empty : Time(inGuild.AnnounceEdited),
                ["HonorMember"] = newest,
            };
        }

        static JsonArray GuildList(IEnumerable<Guild> inGuilds)
        {
            JsonArray list = new JsonArray();
            foreach (Guild guild in inGuilds)
                list.Add(GuildJson(guild));
            return list;
        }

        /// <summary>The player's guild; NotFound (1101) without one.</summary>
        static Guild GuildOf(Player inPlayer)
        {
            if (inPlayer.Guild == null)
                throw new ServerError(NotFound, "not in a guild");
            return inPlayer.Guild;
        }

        /// <summary>The player's guild when the player leads it or is its vice leader; NoRight (1104) otherwise.</summary>
        static Guild OfficerGuild(Player inPlayer)
        {
            Guild guild = GuildOf(inPlayer);
            if (inPlayer.GuildRank < GuildViceLeader)
                throw new ServerError(NoRight, "not an officer");
            return guild;
        }

        /// <summary>The member of the player's guild that the body names under inKey; NotFound (1101) otherwise.</summary>
        Player MemberOf(Guild inGuild, JsonObject inBody, string inKey)
        {
            Player member = State.FindPlayer(Str(inBody, inKey));
            if (member == null || member.Guild != inGuild)
                throw new ServerError(NotFound, "not a member");
            return member;
        }

        /// <summary>Member levels (eGuildMemberClass).</summary>
        public const int GuildMember = 1;
        public const int GuildViceLeader = 2;
        public const int GuildLeader = 3;
        /// <summary>News kinds (eGuildNewsType) and the line kinds of getNews (eChatKind).</summary>
        public const int NewsCreate = 1;
        public const int NewsPromote = 2;
        public const int NewsDemote = 3;
        public const int NewsProductLevelUp = 4;
        public const int NewsJoin = 5;
        public const int NewsLeave = 6;

        static void Join(Guild inGuild, Player inPlayer, int inRank)
        {
            inGuild.Members.Add(inPlayer);
            inPlayer.Guild = inGuild;
            inPlayer.GuildRank = inRank;
            inPlayer.GuildDonation = 0;
            if (inPlayer.GuildApply != null)
                inPlayer.GuildApply.Applicants.Remove(inPlayer);
            inPlayer.GuildApply = null;
        }

        static void Part(Player inPlayer)
        {
            inPlayer.Guild.Members.Remove(inPlayer);
            inPlayer.Guild = null;
            inPlayer.GuildRank = 0;
        }

        /// <summary>GuildCreatePanel {cute_name, flag_type, flag_color}: the player founds and leads a guild, paying Parameter CreateGuildCost crystals; answers as getMyguild. Refused: in a guild already (1103), the name empty or taken (1107), too few crystals (1404).</summary>
        JsonObject FoundGuild(Request inRequest)
        {
            Player player = Me(inRequest);
            string name = Str(inRequest.Body, "cute_name").Trim();
            int cost = Tables.Parameter("CreateGuildCost", 1000);
            if (player.Guild != null)
                throw new ServerError(AlreadyDone, "in a guild already");
            if (name.Length == 0 || Guilds().Exists(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw new ServerError(GuildNameRefused, "guild name refused");
            if (player.Crystal < cost)
                throw new ServerError(ErrorCode.NotEnough, "too few crystals");
            player.Change(OwnerKind.Crystal, 0, -cost);
            DateTime now = DateTime.UtcNow;
            Guild guild = new Guild
            {
                Id = ++Guild.LastId,
                Name = name,
                FlagType = Int(inRequest.Body, "flag_type"),
                FlagColor = Int(inRequest.Body, "flag_color"),
                Created = now,
            };
            Join(guild, player, GuildLeader);
            guild.AddNews(NewsCreate, now, player.Name);
            return GetMyGuild(inRequest);
        }

        /// <summary>GuildWelcomePanel search {cute_name}: "list" of the guilds whose name holds the text (all for an empty one).</summary>
        JsonObject SearchGuilds(Request inRequest)
        {
            Me(inRequest);
            string name = Str(inRequest.Body, "cute_name").Trim();
            return new JsonObject { ["list"] = GuildList(Guilds().FindAll(x => x.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)) };
        }

        /// <summary>GuildWelcomePanel: "list" of the guilds that have room for more members.</summary>
        JsonObject OpenGuilds(Request inRequest)
        {
            Me(inRequest);
            return new JsonObject { ["list"] = GuildList(Guilds().FindAll(x => x.Members.Count < GuildMaxMembers)) };
        }

        /// <summary>Members a guild holds, the leader too (GuildNetworkData.MaxMember).</summary>
        public const int GuildMaxMembers = 20;

        /// <summary>GuildWelcomePanel ask to join {cute_id}: the player's one request (a new one replaces it). Refused: in a guild (1103), no such guild (1101), the guild full (1102).</summary>
        JsonObject RegisterGuild(Request inRequest)
        {
            Player player = Me(inRequest);
            if (player.Guild != null)
                throw new ServerError(AlreadyDone, "in a guild already");
            Guild guild = Guilds().Find(x => x.Id == Int(inRequest.Body, "cute_id"));
            if (guild == null)
                throw new ServerError(NotFound, "no such guild");
            if (guild.Members.Count >= GuildMaxMembers)
                throw new ServerError(ListFull, "guild full");
            if (player.GuildApply != null)
                player.GuildApply.Applicants.Remove(player);
            player.GuildApply = guild;
            guild.Applicants.Add(player);
            return new JsonObject();
        }

        /// <summary>A member or applicant as GuildMemberInfo reads it: the friend row with player_id, member_lv and donation.</summary>
        static JsonObject MemberJson(Player inPlayer)
        {
            JsonObject json = inPlayer.FriendJson();
            json["player_id"] = inPlayer.PlayerId;
            json["member_lv"] = inPlayer.GuildRank;
            json["donation"] = inPlayer.GuildDonation;
            return json;
        }

        /// <summary>GuildMemberPage: "guild", the members (the leader first).</summary>
        JsonObject GuildMembers(Request inRequest)
        {
            Guild guild = GuildOf(Me(inRequest));
            JsonArray list = new JsonArray();
            foreach (Player member in guild.Members)
                list.Add(MemberJson(member));
            return new JsonObject { ["guild"] = list };
        }

        /// <summary>GuildJoinPage: "guild", the players asking to join.</summary>
        JsonObject GuildRegisters(Request inRequest)
        {
            Guild guild = GuildOf(Me(inRequest));
            JsonArray list = new JsonArray();
            foreach (Player applicant in guild.Applicants)
                list.Add(MemberJson(applicant));
            return new JsonObject { ["guild"] = list };
        }

        /// <summary>The applicant the body names; NotFound (1101) when not asking to join this guild.</summary>
        Player ApplicantOf(Guild inGuild, JsonObject inBody)
        {
            Player applicant = State.FindPlayer(Str(inBody, "register_player_id"));
            if (applicant == null || !inGuild.Applicants.Contains(applicant))
                throw new ServerError(NotFound, "no such request");
            return applicant;
        }

        /// <summary>GuildJoinPage agree {register_player_id}: the applicant joins as a member. Refused: not an officer (1104), no such request (1101), the guild full (1102).</summary>
        JsonObject AgreeRegister(Request inRequest)
        {
            Guild guild = OfficerGuild(Me(inRequest));
            Player applicant = ApplicantOf(guild, inRequest.Body);
            if (guild.Members.Count >= GuildMaxMembers)
                throw new ServerError(ListFull, "guild full");
            guild.Applicants.Remove(applicant);
            if (applicant.Guild != null)
                throw new ServerError(AlreadyDone, "in a guild already");
            Join(guild, applicant, GuildMember);
            guild.AddNews(NewsJoin, DateTime.UtcNow, applicant.Name);
            return new JsonObject();
        }

        /// <summary>GuildJoinPage refuse {register_player_id}: drops the request. Refused: not an officer (1104), no such request (1101).</summary>
        JsonObject RefuseRegister(Request inRequest)
        {
            Guild guild = OfficerGuild(Me(inRequest));
            Player applicant = ApplicantOf(guild, inRequest.Body);
            guild.Applicants.Remove(applicant);
            applicant.GuildApply = null;
            return new JsonObject();
        }

        /// <summary>GuildMemberPage kick {kick_player_id}: a member of lower level leaves the guild. Refused: not an officer or not lower (1104), not a member (1101).</summary>
        JsonObject KickMember(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = OfficerGuild(player);
            Player member = MemberOf(guild, inRequest.Body, "kick_player_id");
            if (member.GuildRank >= player.GuildRank)
                throw new ServerError(NoRight, "not lower");
            Part(member);
            guild.AddNews(NewsLeave, DateTime.UtcNow, member.Name);
            return new JsonObject();
        }

        /// <summary>GuildMemberPage member level {edit_player_id, new_lv}: the leader makes another member a member or vice leader; news of the promotion or demotion. Refused: not the leader or a level outside those (1104), not a member (1101).</summary>
        JsonObject EditMemberLevel(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = GuildOf(player);
            Player member = MemberOf(guild, inRequest.Body, "edit_player_id");
            int level = Int(inRequest.Body, "new_lv");
            if (player.GuildRank != GuildLeader || member == player || (level != GuildMember && level != GuildViceLeader))
                throw new ServerError(NoRight, "cannot set that level");
            int before = member.GuildRank;
            member.GuildRank = level;
            if (level != before)
                guild.AddNews(level > before ? NewsPromote : NewsDemote, DateTime.UtcNow, player.Name, member.Name, before.ToString(), level.ToString());
            return new JsonObject();
        }

        /// <summary>GuildMemberPage resign {new_player_id}: the leader hands the lead to that member and becomes a member. Refused: not the leader (1104), not a member (1101).</summary>
        JsonObject Resign(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = GuildOf(player);
            Player member = MemberOf(guild, inRequest.Body, "new_player_id");
            if (player.GuildRank != GuildLeader || member == player)
                throw new ServerError(NoRight, "not the leader");
            int before = member.GuildRank;
            member.GuildRank = GuildLeader;
            player.GuildRank = GuildMember;
            // The leader is the first member.
            guild.Members.Remove(member);
            guild.Members.Insert(0, member);
            guild.AddNews(NewsPromote, DateTime.UtcNow, player.Name, member.Name, before.ToString(), GuildLeader.ToString());
            return new JsonObject();
        }

        /// <summary>GuildMemberPage leave: the player leaves; the last member's guild ends. Refused: the leader while others remain (1104).</summary>
        JsonObject LeaveGuild(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = GuildOf(player);
            if (player.GuildRank == GuildLeader && guild.Members.Count > 1)
                throw new ServerError(NoRight, "the leader resigns first");
            Part(player);
            if (guild.Members.Count == 0)
            {
                foreach (Player applicant in guild.Applicants)
                    applicant.GuildApply = null;
                guild.Applicants.Clear();
            }
            else
                guild.AddNews(NewsLeave, DateTime.UtcNow, player.Name);
            return new JsonObject();
        }

        /// <summary>
        /// GuildInfoPage's news (no sid): "news", the news lines (kind 0). GuildChatPage and
        /// ChatGuildChannel {sid, time}: the news and chat lines after sid.
        /// </summary>
        JsonObject GuildNewsOf(Request inRequest)
        {
            Guild guild = GuildOf(Me(inRequest));
            bool chat = inRequest.Body.ContainsKey("sid");
            int after = Int(inRequest.Body, "sid");
            JsonArray news = new JsonArray();
            foreach (GuildLine line in guild.News)
            {
                if (chat ? line.Sid > after : line.Kind == State.KindNews)
                    news.Add(line.ToJson());
            }
            return new JsonObject { ["news"] = news };
        }

        /// <summary>GuildChatPage / ChatGuildChannel send {msg}: a chat line (kind 2: parm_0 id, parm_1 name, parm_2 text, parm_3 avatar); answers its time and sid. Refused: empty text (1001).</summary>
        JsonObject GuildChat(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = GuildOf(player);
            string message = Str(inRequest.Body, "msg").Trim();
            if (message.Length == 0)
                throw new ServerError(ErrorCode.BadRequest, "empty message");
            GuildLine line = guild.AddLine(State.KindChat, 0, DateTime.UtcNow, player.PlayerId, player.Name, message, player.AvatarJson().ToJsonString());
            return new JsonObject { ["time"] = Time(line.Time), ["sid"] = line.Sid };
        }

        /// <summary>EditorAnnouncePanel {msg}: the guild's announcement. Refused: not an officer (1104).</summary>
        JsonObject UpdateAnnounce(Request inRequest)
        {
            Guild guild = OfficerGuild(Me(inRequest));
            guild.Announce = Str(inRequest.Body, "msg").Trim();
            guild.AnnounceEdited = DateTime.UtcNow;
            return new JsonObject();
        }

        /// <summary>
        /// The research state as ResponseGetProduct reads it: "product_list" {product_id,
        /// product_lv, product_exp, cute_id} per GuildItem row with levels, "today_list" {id
        /// (item), count} what the daily reward gives, and the player's reward and donation times.
        /// A product's level is how many of its LevelInfo exps its exp reached; the reward gives
        /// the product's item, as many as its level.
        /// </summary>
        JsonObject ProductsJson(Player inPlayer)
        {
            Guild guild = inPlayer.Guild;
            JsonArray products = new JsonArray();
            JsonArray today = new JsonArray();
            foreach (JsonObject row in Tables.Rows("GuildItem"))
            {
                List<int> levels = Tables.Ints(row, "LevelInfo");
                if (levels.Count == 0)
                    continue;
                int id = Tables.Int(row, "Id");
                int exp = guild.ProductExp(id);
                int level = Guild.ProductLevel(levels, exp);
                products.Add(new JsonObject { ["product_id"] = id, ["product_lv"] = level, ["product_exp"] = exp, ["cute_id"] = guild.Id });
                if (level > 0)
                    today.Add(new JsonObject { ["id"] = Tables.Int(row, "ItemId"), ["count"] = level });
            }
            return new JsonObject
            {
                ["product_list"] = products,
                ["today_list"] = today,
                ["re_reward_time"] = Time(inPlayer.GuildRewardTime),
                ["re_product_time"] = Time(inPlayer.GuildProductTime),
            };
        }

        /// <summary>GuildItemPage: the research state (ProductsJson).</summary>
        JsonObject GuildProducts(Request inRequest)
        {
            Player player = Me(inRequest);
            GuildOf(player);
            return ProductsJson(player);
        }

        /// <summary>
        /// GuildItemPage donate {id (product), type (GuildItemTableData row)}: pays the row's
        /// CostCount of its CostType (E_CostKind: 0 coin, 1 crystal, 2 friend coin), adds its Exp
        /// to the product (news when its level goes up) and to the player's donation; the next
        /// donation waits until the next day (UTC). Answers the research state and the player's
        /// crystal and coin. Refused: not yet (1106), no such product or row (1101), too little (1404).
        /// </summary>
        JsonObject Donate(Request inRequest)
        {
            Player player = Me(inRequest);
            Guild guild = GuildOf(player);
            DateTime now = DateTime.UtcNow;
            if (now < player.GuildProductTime)
                throw new ServerError(NotYet, "donated today");
            int productId = Int(inRequest.Body, "id");
            JsonObject product = Tables.Row("GuildItem", productId);
            // The donation kinds are the JSON table GuildItemTableData beside the packed tables.
            JsonObject kind = Tables.Row("../Resources/Tables/GuildItemTableData", Int(inRequest.Body, "type"));
            if (product == null || kind == null)
                throw new ServerError(NotFound, "no such product or donation");
            int[] costKinds = { OwnerKind.Coin, OwnerKind.Crystal, OwnerKind.FriendCoin };
            int costKind = costKinds[Math.Min(Math.Max(Tables.Int(kind, "CostType"), 0), costKinds.Length - 1)];
            int cost = Tables.Int(kind, "CostCount");
            if (player.Holds(costKind) < cost)
                throw new ServerError(ErrorCode.NotEnough, "too little to donate");
            player.Change(costKind, 0, -cost);
            List<int> levels = Tables.Ints(product, "LevelInfo");
            int before = Guild.ProductLevel(levels, guild.ProductExp(productId));
            int exp = Tables.Int(kind, "Exp");
            guild.ProductExps[productId] = guild.ProductExp(productId) + exp;
            player.GuildDonation += exp;
            int after = Guild.ProductLevel(levels, guild.ProductExp(productId));
            if (after > before)
                guild.AddNews(NewsProductLevelUp, now, productId.ToString(), after.ToString());
            player.GuildProductTime = now.Date.AddDays(1);
            JsonObject reply = ProductsJson(player);
            reply["crystal"] = player.Crystal;
            reply["coin"] = player.Coin;
            return reply;
        }

        /// <summary>Guild's daily reward: gives today's research items ("reward") once a day (UTC); answers the next re_reward_time. Refused: not yet (1106).</summary>
        JsonObject GuildReward(Request inRequest)
        {
            Player player = Me(inRequest);
            GuildOf(player);
            DateTime now = DateTime.UtcNow;
            if (now < player.GuildRewardTime)
                throw new ServerError(NotYet, "reward taken today");
            Reward reward = new Reward(player, now);
            foreach (JsonNode node in (JsonArray)ProductsJson(player)["today_list"])
                reward.Give(OwnerKind.Item, Int((JsonObject)node, "id"), Int((JsonObject)node, "count"));
            player.GuildRewardTime = now.Date.AddDays(1);
            return new JsonObject { ["reward"] = reward.ToJson(), ["re_reward_time"] = Time(player.GuildRewardTime) };
        }
        #endregion
    }
}
