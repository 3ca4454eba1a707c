// Stands in for one player's record in the game server's database: values, characters, teams, tutorial progress, map lotteries; and the save (the sign-in reply) built from it.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Player
    {
        #region Rules of this stand-in
        /// <summary>What a new team starts with.</summary>
        public const int StartCoin = 5000;
        public const int StartCrystal = 100;
        /// <summary>The first character of a new team (the one BattleTeamData.Reset puts in the first slot).</summary>
        public const int StartCharacter = 11001;
        public const int StartEquipSlot = 100;
        public const int StartFriendSlot = 30;
        /// <summary>Biscuits (stamina): the most that refill by themselves, one every BiscuitMinutes.</summary>
        public const int BiscuitMax = 30;
        public const int BiscuitMinutes = 5;
        /// <summary>Map-event lotteries a map gives each day (counted again after midnight UTC).</summary>
        public const int LotteryChancePerMap = 3;
        /// <summary>
        /// What else a new team gets, [kind, id, count] (OwnerKind): two more pets, equipment,
        /// materials, a pet's fragments, a rename ticket and creative points, so that the team,
        /// equipment and mixing screens have something to work with from the start.
        /// </summary>
        public static readonly int[][] StartGrant =
        {
            new[] { OwnerKind.Character, 11002, 1 },
            new[] { OwnerKind.Character, 11003, 1 },
            new[] { OwnerKind.Equip, 20001, 1 },
            new[] { OwnerKind.Equip, 20002, 3 },
            new[] { OwnerKind.Equip, 20003, 1 },
            new[] { OwnerKind.Material, 40002, 2 },
            new[] { OwnerKind.Material, 40003, 3 },
            new[] { OwnerKind.CharacterFragment, 11004, 20 },
            new[] { OwnerKind.Ticket, 20104, 1 },
            new[] { OwnerKind.CreativePoint, 0, 100 },
        };
        #endregion

        public readonly string PlayerId;
        public string Name;
        public int Gender;
        public int Avatar;
        public readonly string FriendCode;
        public readonly DateTime Created;

        public int Coin = StartCoin;
        public int Crystal = StartCrystal;
        /// <summary>Of Crystal, how many were bought (none: the store stays unpaid).</summary>
        public int BuyCrystal;
        public int Creative;
        public int FriendCoin;
        public int Biscuit = BiscuitMax;
        /// <summary>When the last biscuit refill was counted.</summary>
        public DateTime BiscuitCounted;
        public int EquipSlot = StartEquipSlot;
        public int FriendSlot = StartFriendSlot;
        /// <summary>The day (UTC) of the last sign-in: the login-reward day (daily_date).</summary>
        public DateTime LoginDay;

        /// <summary>The main tutorial's flags, as revision/teaching sends them ("main").</summary>
        public int Tutorial;
        /// <summary>The map the player was last in (SyncMapInfo id); empty before the first.</summary>
        public string DefaultMap = string.Empty;
        /// <summary>Map id -> lotteries used today; LotteryDay is the day they count for.</summary>
        public readonly Dictionary<int, int> LotteryUsed = new Dictionary<int, int>();
        public DateTime LotteryDay;

        /// <summary>The characters owned.</summary>
        public readonly List<OwnedCharacter> Characters = new List<OwnedCharacter>();
        /// <summary>The equipment owned.</summary>
        public readonly List<OwnedEquip> Equips = new List<OwnedEquip>();
        /// <summary>Data id -> count held, of items, materials, tickets and character fragments.</summary>
        public readonly SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
        public readonly SortedDictionary<int, int> Materials = new SortedDictionary<int, int>();
        public readonly SortedDictionary<int, int> Tickets = new SortedDictionary<int, int>();
        public readonly SortedDictionary<int, int> Fragments = new SortedDictionary<int, int>();
        /// <summary>The cosplay outfits owned.</summary>
        public readonly List<int> Cosplays = new List<int>();
        /// <summary>The ids of the events done (the client's event flags).</summary>
        public readonly List<int> EventsDone = new List<int>();
        /// <summary>The mails held, oldest first; LastMailId numbers them.</summary>
        public readonly List<Mail> Mails = new List<Mail>();
        public long LastMailId;
        public int Leader = StartCharacter;
        /// <summary>Three battle teams of four character ids (0 empty), and the one in use.</summary>
        public readonly int[][] Teams = { new[] { StartCharacter, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 } };
        public int TeamIndex;
        public readonly List<string> Friends = new List<string>();
        public readonly List<string> FriendAsks = new List<string>();
        /// <summary>When the player last signed in (friend lists show it as player_logintime).</summary>
        public DateTime LastLogin;

        /// <summary>The achievements under way or done (none for a new team).</summary>
        public readonly List<AchievementFlag> Achievements = new List<AchievementFlag>();
        /// <summary>The despatch missions the player has (none for a new team); the relists and skips used.</summary>
        public readonly List<DespatchMission> Despatches = new List<DespatchMission>();
        public int DespatchReCount;
        public int DespatchSkipCount;
        /// <summary>Null without a guild; GuildRank is the client's eGuildMemberClass (1 member, 2 vice leader, 3 leader).</summary>
        public Guild Guild;
        public int GuildRank;

        public Player(string inPlayerId, string inName, int inGender, int inAvatar, string inFriendCode, DateTime inNow)
        {
            PlayerId = inPlayerId;
            Name = inName;
            Gender = inGender;
            Avatar = inAvatar;
            FriendCode = inFriendCode;
            Created = inNow;
            BiscuitCounted = inNow;
            LotteryDay = inNow.Date;
            LoginDay = inNow.Date;
            LastLogin = inNow;
            Characters.Add(new OwnedCharacter(StartCharacter, inNow));
            new Reward(this, inNow).GiveAll(StartGrant);
        }

        /// <summary>The owned character of this id; null when the player has none.</summary>
        public OwnedCharacter Character(int inCharacterId)
        {
            return Characters.Find(x => x.Id == inCharacterId);
        }

        /// <summary>Puts a mail in the player's mailbox: its gift is a list of [kind, id, count]; it expires after MailDays.</summary>
        public Mail SendMail(string inTitle, string inContent, string inSender, IEnumerable<int[]> inGift, DateTime inNow)
        {
            Mail mail = new Mail { Id = ++LastMailId, Title = inTitle, Content = inContent, Sender = inSender, Created = inNow, Expires = inNow.AddDays(Mail.Days) };
            if (inGift != null)
                mail.Gift.AddRange(inGift);
            Mails.Add(mail);
            return mail;
        }

        /// <summary>The owned equipment of this uuid; null when the player has none.</summary>
        public OwnedEquip Equip(string inUuid)
        {
            return Equips.Find(x => x.Uuid == inUuid);
        }

        /// <summary>The counts held of one kind (E_OwnerKind: 2 items, 3 materials, 12 tickets, 14 fragments); null for another kind.</summary>
        public SortedDictionary<int, int> Counts(int inKind)
        {
            switch (inKind)
            {
                case OwnerKind.Item: return Items;
                case OwnerKind.Material: return Materials;
                case OwnerKind.Ticket: return Tickets;
                case OwnerKind.CharacterFragment: return Fragments;
                default: return null;
            }
        }

        /// <summary>How much the player holds: a value (coin, crystal...), or the count of an item, material, ticket or fragment, or of an equipment or character id.</summary>
        public int Holds(int inKind, int inId = 0)
        {
            switch (inKind)
            {
                case OwnerKind.Coin: return Coin;
                case OwnerKind.Crystal: return Crystal;
                case OwnerKind.CreativePoint: return Creative;
                case OwnerKind.Biscuit: return Biscuit;
                case OwnerKind.FriendCoin: return FriendCoin;
                case OwnerKind.Character: return Character(inId) == null ? 0 : 1;
                case OwnerKind.Equip: return Equips.FindAll(x => x.Id == inId).Count;
                case OwnerKind.Cosplay: return Cosplays.Contains(inId) ? 1 : 0;
            }
            SortedDictionary<int, int> counts = Counts(inKind);
            int count;
            return counts != null && counts.TryGetValue(inId, out count) ? count : 0;
        }

        /// <summary>Changes a value (coin, crystal...) or a held count by inDelta; a count that reaches 0 is removed. Bought crystals are spent last.</summary>
        public void Change(int inKind, int inId, int inDelta)
        {
            switch (inKind)
            {
                case OwnerKind.Coin: Coin += inDelta; return;
                case OwnerKind.Crystal:
                    Crystal += inDelta;
                    BuyCrystal = Math.Min(BuyCrystal, Crystal);
                    return;
                case OwnerKind.CreativePoint: Creative += inDelta; return;
                case OwnerKind.Biscuit: Biscuit += inDelta; return;
                case OwnerKind.FriendCoin: FriendCoin += inDelta; return;
            }
            SortedDictionary<int, int> counts = Counts(inKind);
            if (counts == null)
                throw new ArgumentException("no count of kind " + inKind);
            int count = Holds(inKind, inId) + inDelta;
            if (count > 0)
                counts[inId] = count;
            else
                counts.Remove(inId);
        }

        /// <summary>Counts the biscuits that came back since the last count (up to BiscuitMax).</summary>
        public void RefillBiscuits(DateTime inNow)
        {
            if (Biscuit >= BiscuitMax)
            {
                BiscuitCounted = inNow;
                return;
            }
            int back = (int)((inNow - BiscuitCounted).TotalMinutes / BiscuitMinutes);
            if (back <= 0)
                return;
            Biscuit = Math.Min(BiscuitMax, Biscuit + back);
            BiscuitCounted = Biscuit >= BiscuitMax ? inNow : BiscuitCounted.AddMinutes(back * BiscuitMinutes);
        }

        /// <summary>When the next biscuit comes back (now when full).</summary>
        public DateTime NextBiscuit(DateTime inNow)
        {
            return Biscuit >= BiscuitMax ? inNow : BiscuitCounted.AddMinutes(BiscuitMinutes);
        }

        /// <summary>Starts a new lottery day after midnight UTC.</summary>
        public void ResetLotteries(DateTime inNow)
        {
            if (inNow.Date == LotteryDay)
                return;
            LotteryDay = inNow.Date;
            LotteryUsed.Clear();
        }

        public int LotteriesUsed(int inMapId)
        {
            int used;
            return LotteryUsed.TryGetValue(inMapId, out used) ? used : 0;
        }

        /// <summary>The map lotteries as the client's UpdateMapInfo reads them: {id, used, chance} per map entered today.</summary>
        public JsonArray MapInfoJson()
        {
            JsonArray list = new JsonArray();
            foreach (KeyValuePair<int, int> map in LotteryUsed)
                list.Add(new JsonObject { ["id"] = map.Key, ["used"] = map.Value, ["chance"] = LotteryChancePerMap });
            return list;
        }

        /// <summary>How others see the player (ResponsePlayerAvatar).</summary>
        public JsonObject AvatarJson()
        {
            return new JsonObject { ["leader"] = Leader, ["gender"] = Gender, ["avatar"] = Avatar, ["platform_id"] = string.Empty };
        }

        /// <summary>The achievement flags as unitAchievement.SetInfo reads them: {id, count, status} each.</summary>
        public JsonArray AchievementsJson()
        {
            JsonArray list = new JsonArray();
            foreach (AchievementFlag flag in Achievements)
                list.Add(new JsonObject { ["id"] = flag.Id, ["count"] = flag.Count, ["status"] = flag.Status });
            return list;
        }

        /// <summary>
        /// The player as a row of the friend lists (FriendInfoData.SetData): the support character
        /// {character_id, character_level, character_mood}, its equip {equip_id, equip_level} (0: none),
        /// playerinfo {player_name, player_logintime, gender, avatar, platform_id}, and the guild when in one.
        /// </summary>
        public JsonObject FriendJson()
        {
            OwnedCharacter leader = Character(Leader);
            OwnedEquip equip = leader == null ? null : Equip(leader.Equip);
            JsonObject json = new JsonObject
            {
                ["friend_id"] = PlayerId,
                ["character"] = new JsonObject { ["character_id"] = Leader, ["character_level"] = leader == null ? 1 : leader.Level, ["character_mood"] = leader == null ? 0 : leader.Mood },
                ["equip"] = new JsonObject { ["equip_id"] = equip == null ? 0 : equip.Id, ["equip_level"] = equip == null ? 0 : equip.Level },
                ["playerinfo"] = new JsonObject
                {
                    ["player_name"] = Name,
                    ["player_logintime"] = Time(LastLogin),
                    ["gender"] = Gender,
                    ["avatar"] = Avatar,
                    ["platform_id"] = string.Empty,
                },
            };
            if (Guild != null)
                json["guild"] = new JsonObject { ["name"] = Guild.Name, ["flag_type"] = Guild.FlagType, ["flag_color"] = Guild.FlagColor };
            return json;
        }

        public JsonObject TeamsJson()
        {
            JsonArray teams = new JsonArray();
            foreach (int[] team in Teams)
                teams.Add(new JsonObject { ["leader"] = 0, ["members"] = new JsonArray(Array.ConvertAll(team, x => (JsonNode)x)) });
            return new JsonObject { ["team_index"] = TeamIndex, ["battle_teams"] = teams };
        }

        /// <summary>
        /// The whole save that sign-in loads (ManagerSignIn.SyncPlayerData: GameSave.Set*, Flags.SetAllFlag),
        /// without the envelope's token, playerId and server_time. Blocks the player has nothing of are empty.
        /// </summary>
        public JsonObject SaveJson(DateTime inNow)
        {
            JsonArray characters = new JsonArray();
            foreach (OwnedCharacter character in Characters)
                characters.Add(character.ToJson());
            JsonArray equips = new JsonArray();
            foreach (OwnedEquip equip in Equips)
                equips.Add(equip.ToJson());
            JsonArray cosplays = new JsonArray();
            foreach (int id in Cosplays)
                cosplays.Add(new JsonObject { ["id"] = id });

            JsonObject save = new JsonObject
            {
                ["playerinfo"] = new JsonObject
                {
                    ["player_name"] = Name,
                    ["gender"] = Gender,
                    ["avatar"] = Avatar,
                    ["friend_code"] = FriendCode,
                    ["leader"] = Leader,
                    ["coin"] = Coin,
                    ["crystal"] = Crystal,
                    ["buy_crystal"] = BuyCrystal,
                    ["cp"] = Creative,
                    ["friend_coin"] = FriendCoin,
                    ["biscuit"] = Biscuit,
                    ["biscuit_time"] = Time(NextBiscuit(inNow)),
                    ["equip_slot"] = EquipSlot,
                    ["friend_slot"] = FriendSlot,
                    ["tutorial"] = Tutorial,
                    ["daily_date"] = Time(LoginDay),
                },
                ["characters"] = characters,
                ["character_fragment"] = CountsJson(OwnerKind.CharacterFragment, Fragments),
                ["equips"] = equips,
                ["items"] = CountsJson(OwnerKind.Item, Items),
                ["materials"] = CountsJson(OwnerKind.Material, Materials),
                ["shopitems"] = new JsonArray(),
                ["teams"] = TeamsJson(),
                ["pvp_teams"] = TeamsJson(),
                ["useitems"] = new JsonArray(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty),
                ["ticket"] = CountsJson(OwnerKind.Ticket, Tickets),
                ["mails"] = new JsonArray(Mails.ConvertAll(x => (JsonNode)x.ToJson()).ToArray()),
                ["default_map"] = DefaultMap,
                ["cosplay"] = cosplays,
                ["friends"] = new JsonArray(),
                ["flags"] = new JsonObject
                {
                    ["event"] = new JsonArray(EventsDone.ConvertAll(x => (JsonNode)x).ToArray()),
                    ["mission"] = new JsonArray(),
                    ["achievement"] = AchievementsJson(),
                    ["mixtable"] = new JsonArray(),
                    ["battle"] = new JsonArray(),
                    ["album"] = new JsonArray(),
                },
            };
            // Each area of the server stand-in adds the blocks of its own state (Player.<Area>.cs).
            SaveHome(save, inNow);
            SaveStory(save, inNow);
            SaveBattle(save, inNow);
            SaveTeam(save, inNow);
            SaveShop(save, inNow);
            SaveSocial(save, inNow);
            SaveActivities(save, inNow);
            return save;
        }

        partial void SaveHome(JsonObject inSave, DateTime inNow);
        partial void SaveStory(JsonObject inSave, DateTime inNow);
        partial void SaveBattle(JsonObject inSave, DateTime inNow);
        partial void SaveTeam(JsonObject inSave, DateTime inNow);
        partial void SaveShop(JsonObject inSave, DateTime inNow);
        partial void SaveSocial(JsonObject inSave, DateTime inNow);
        partial void SaveActivities(JsonObject inSave, DateTime inNow);

        /// <summary>
        /// The held counts of one kind as the client's save and reward blocks read them: items
        /// {item_id, item_uuid, item_count}, materials {material_id, material_uuid, material_count},
        /// tickets {ticket_id, ticket_count}, fragments {character_id, character_count}. With
        /// inOnly, just those ids (a count of 0 for one no longer held).
        /// </summary>
        public JsonArray CountsJson(int inKind, SortedDictionary<int, int> inCounts, IEnumerable<int> inOnly = null)
        {
            JsonArray list = new JsonArray();
            foreach (int id in inOnly ?? inCounts.Keys)
            {
                int count = Holds(inKind, id);
                switch (inKind)
                {
                    case OwnerKind.Item: list.Add(new JsonObject { ["item_id"] = id, ["item_uuid"] = id.ToString(), ["item_count"] = count }); break;
                    case OwnerKind.Material: list.Add(new JsonObject { ["material_id"] = id, ["material_uuid"] = id.ToString(), ["material_count"] = count }); break;
                    case OwnerKind.Ticket: list.Add(new JsonObject { ["ticket_id"] = id, ["ticket_count"] = count }); break;
                    case OwnerKind.CharacterFragment: list.Add(new JsonObject { ["character_id"] = id, ["character_count"] = count }); break;
                }
            }
            return list;
        }

        static string Time(DateTime inUtc)
        {
            return inUtc.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One mail (GameSave.AddMail reads it): title, text, sender, when sent and when it expires, and its gift [kind, id, count] each.</summary>
    public class Mail
    {
        /// <summary>How many days a mail is kept.</summary>
        public const int Days = 30;
        public long Id;
        public string Title = string.Empty;
        public string Content = string.Empty;
        public string Sender = string.Empty;
        public DateTime Created;
        public DateTime Expires;
        public readonly List<int[]> Gift = new List<int[]>();

        public JsonObject ToJson()
        {
            JsonArray gift = new JsonArray();
            foreach (int[] entry in Gift)
                gift.Add(new JsonArray(Array.ConvertAll(entry, x => (JsonNode)x)));
            return new JsonObject
            {
                ["id"] = Id,
                ["title"] = Title,
                ["content"] = Content,
                ["sender"] = Sender,
                ["create_time"] = Created.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["expire_time"] = Expires.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["gift"] = gift,
            };
        }
    }

    /// <summary>One achievement of the player: how far it is counted, and its status (0 under way, 1 done, 2 done and its gift taken).</summary>
    public class AchievementFlag
    {
        public int Id;
        public int Count;
        public int Status;
    }

    /// <summary>
    /// One despatch mission of the player (a row of the Despatch table): its place in the list, the
    /// difficulty, whether the reward is doubled, status (0 waiting, 1 under way), when it ends,
    /// how long it takes, the bonus conditions [type, value] and the characters sent (0 empty).
    /// </summary>
    public class DespatchMission
    {
        public int Id;
        public int Index;
        public string Name = string.Empty;
        public int Level;
        public int Double;
        public int Status;
        public DateTime Finish;
        public int Seconds;
        public readonly List<int[]> Fits = new List<int[]>();
        public readonly List<int> Pets = new List<int>();

        /// <summary>As unitDespatch.SetData reads it.</summary>
        public JsonObject ToJson()
        {
            JsonArray fits = new JsonArray();
            foreach (int[] fit in Fits)
                fits.Add(new JsonArray(fit[0], fit[1]));
            JsonArray pets = new JsonArray();
            foreach (int pet in Pets)
                pets.Add(pet);
            return new JsonObject
            {
                ["id"] = Id,
                ["index"] = Index,
                ["name"] = Name,
                ["level"] = Level,
                ["double"] = Double,
                ["status"] = Status,
                ["finish_time"] = Finish.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["time"] = Seconds,
                ["fits"] = fits,
                ["pets"] = pets,
            };
        }
    }
}
