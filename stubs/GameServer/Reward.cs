// Stands in for the game server's bookkeeping of what a player owns: characters, equipment, and what a request gives or costs, in the reward form the client reads (RewardData).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The client's E_OwnerKind: what a reward entry [kind, id, count] gives.</summary>
    public static class OwnerKind
    {
        public const int Character = 0;
        public const int Equip = 1;
        public const int Item = 2;
        public const int Material = 3;
        public const int Crystal = 4;
        public const int Coin = 5;
        public const int CreativePoint = 6;
        public const int Biscuit = 7;
        public const int FriendCoin = 8;
        public const int ShopItem = 9;
        public const int MixList = 10;
        public const int Exp = 11;
        public const int Ticket = 12;
        public const int Cosplay = 13;
        public const int CharacterFragment = 14;
    }

    /// <summary>One character of the player, as unitCharacter.SetData reads it.</summary>
    public class OwnedCharacter
    {
        public readonly int Id;
        public int Level = 1;
        /// <summary>Exp into the current level, and all exp ever got.</summary>
        public int Exp;
        public int AllExp;
        /// <summary>The uuid of the equipment worn ("" none).</summary>
        public string Equip = string.Empty;
        public int Appetite;
        public int Mood;
        public int RankLv;
        public int[] RankSkill = new int[3];
        public int Cosplay;
        public string CustomName = string.Empty;
        public readonly DateTime Created;

        public OwnedCharacter(int inId, DateTime inNow)
        {
            Id = inId;
            Created = inNow;
        }

        /// <summary>Adds exp; each level's Exp of the character's class (Characters.GrowClass, Classes.ClassList) reached goes up a level, to MaxLevel.</summary>
        public void AddExp(int inExp)
        {
            AllExp += inExp;
            Exp += inExp;
            JsonObject row = Tables.Row("Characters", Id);
            int maxLevel = Tables.Int(row, "MaxLevel", Tables.Parameter("CharacterMaxLevel", 99));
            JsonArray levels = null;
            foreach (JsonObject classRow in Tables.Rows("Classes"))
            {
                if (Tables.Int(classRow, "Class") == Tables.Int(row, "GrowClass"))
                    levels = classRow["ClassList"] as JsonArray;
            }
            while (Level < maxLevel && levels != null)
            {
                int need = 0;
                foreach (JsonNode level in levels)
                {
                    if (level is JsonObject json && Tables.Int(json, "Level") == Level)
                        need = Tables.Int(json, "Exp");
                }
                if (need <= 0 || Exp < need)
                    break;
                Exp -= need;
                Level++;
            }
        }

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["character_id"] = Id,
                ["character_level"] = Level,
                ["character_exp"] = Exp,
                ["character_allexp"] = AllExp,
                ["character_equip"] = Equip,
                ["character_appetite"] = Appetite,
                ["character_mood"] = Mood,
                ["character_rank_lv"] = RankLv,
                ["character_rank_skill"] = new JsonArray(Array.ConvertAll(RankSkill, x => (JsonNode)x)),
                ["cosplay"] = Cosplay,
                ["createtime"] = Created.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["custom_name"] = CustomName,
            };
        }

        /// <summary>As the reward's characters_exp block reads it (CharacterExpData).</summary>
        public JsonObject ExpJson()
        {
            return new JsonObject
            {
                ["character_id"] = Id,
                ["character_level"] = Level,
                ["character_exp"] = Exp,
                ["character_allexp"] = AllExp,
                ["character_equip"] = Equip,
            };
        }
    }

    /// <summary>One piece of equipment of the player, as EquipData reads it.</summary>
    public class OwnedEquip
    {
        public readonly string Uuid = Guid.NewGuid().ToString("N");
        public int Id;
        public int Level = 1;
        public int Exp;
        public int AllExp;
        /// <summary>The character that wears it (0 none).</summary>
        public int CharacterId;
        public int HpForce;
        public int AtkForce;
        public int DefForce;
        public int Quality;
        public int Prop;
        public DateTime Created;

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["equip_id"] = Id,
                ["equip_level"] = Level,
                ["equip_uuid"] = Uuid,
                ["equip_characterid"] = CharacterId,
                ["equip_hp_force"] = HpForce,
                ["equip_atk_force"] = AtkForce,
                ["equip_def_force"] = DefForce,
                ["equip_exp"] = Exp,
                ["equip_allexp"] = AllExp,
                ["quality"] = Quality,
                ["prop"] = Prop,
                ["createtime"] = Created.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
            };
        }
    }

    /// <summary>
    /// What one request gives the player: Give changes the player's state at once and remembers
    /// it; ToJson is the client's RewardData: "info" [kind, id, count] per thing given, "player"
    /// [kind, new total] per value changed, and the new state of each equipment, item, material,
    /// ticket, fragment, character (and its exp) and cosplay touched.
    /// </summary>
    public class Reward
    {
        readonly Player player;
        readonly DateTime now;
        readonly JsonArray info = new JsonArray();
        readonly SortedSet<int> values = new SortedSet<int>();
        readonly Dictionary<int, SortedSet<int>> counts = new Dictionary<int, SortedSet<int>>();
        readonly List<OwnedEquip> equips = new List<OwnedEquip>();
        readonly List<OwnedCharacter> characters = new List<OwnedCharacter>();
        readonly List<OwnedCharacter> exps = new List<OwnedCharacter>();
        readonly List<int> cosplays = new List<int>();
        readonly List<OwnedShopItem> shopItems = new List<OwnedShopItem>();

        public Reward(Player inPlayer, DateTime inNow)
        {
            player = inPlayer;
            now = inNow;
        }

        /// <summary>True when nothing was given.</summary>
        public bool IsEmpty { get { return info.Count == 0; } }

        /// <summary>
        /// Gives inCount of (kind, id): a value (coin, crystal...), items, materials, tickets,
        /// fragments, inCount new equipment of the id, the character (when not owned yet), exp to
        /// the character inId, or the cosplay outfit.
        /// </summary>
        public Reward Give(int inKind, int inId, int inCount)
        {
            switch (inKind)
            {
                case OwnerKind.Coin:
                case OwnerKind.Crystal:
                case OwnerKind.CreativePoint:
                case OwnerKind.Biscuit:
                case OwnerKind.FriendCoin:
                    player.Change(inKind, 0, inCount);
                    values.Add(inKind);
                    break;
                case OwnerKind.Item:
                case OwnerKind.Material:
                case OwnerKind.Ticket:
                case OwnerKind.CharacterFragment:
                    player.Change(inKind, inId, inCount);
                    Touch(inKind, inId);
                    break;
                case OwnerKind.Equip:
                    for (int i = 0; i < inCount; i++)
                    {
                        OwnedEquip equip = new OwnedEquip { Id = inId, Created = now };
                        player.Equips.Add(equip);
                        equips.Add(equip);
                    }
                    break;
                case OwnerKind.ShopItem:
                    shopItems.AddRange(player.AddShopItems(inId, inCount));
                    break;
                case OwnerKind.Character:
                    if (player.Character(inId) == null)
                    {
                        OwnedCharacter character = new OwnedCharacter(inId, now);
                        player.Characters.Add(character);
                        characters.Add(character);
                    }
                    break;
                case OwnerKind.Exp:
                    OwnedCharacter target = player.Character(inId);
                    if (target == null)
                        return this;
                    target.AddExp(inCount);
                    if (!exps.Contains(target))
                        exps.Add(target);
                    break;
                case OwnerKind.Cosplay:
                    if (!player.Cosplays.Contains(inId))
                    {
                        player.Cosplays.Add(inId);
                        cosplays.Add(inId);
                    }
                    break;
                default:
                    throw new ArgumentException("cannot give kind " + inKind);
            }
            info.Add(new JsonArray(inKind, inId, inCount));
            return this;
        }

        /// <summary>Gives each [kind, id, count] of a table's reward list.</summary>
        public Reward GiveAll(IEnumerable<int[]> inRewards)
        {
            foreach (int[] reward in inRewards)
                Give(reward[0], reward[1], reward[2]);
            return this;
        }

        void Touch(int inKind, int inId)
        {
            SortedSet<int> ids;
            if (!counts.TryGetValue(inKind, out ids))
                counts[inKind] = ids = new SortedSet<int>();
            ids.Add(inId);
        }

        public JsonObject ToJson()
        {
            JsonObject json = new JsonObject { ["info"] = info.DeepClone() };
            JsonArray playerValues = new JsonArray();
            foreach (int kind in values)
                playerValues.Add(new JsonArray(kind, player.Holds(kind)));
            json["player"] = playerValues;
            Block(json, "items", OwnerKind.Item);
            Block(json, "materials", OwnerKind.Material);
            Block(json, "ticket", OwnerKind.Ticket);
            Block(json, "character_fragment", OwnerKind.CharacterFragment);
            if (equips.Count > 0)
                json["equips"] = new JsonArray(equips.ConvertAll(x => (JsonNode)x.ToJson()).ToArray());
            if (characters.Count > 0)
                json["characters"] = new JsonArray(characters.ConvertAll(x => (JsonNode)x.ToJson()).ToArray());
            if (exps.Count > 0)
                json["characters_exp"] = new JsonArray(exps.ConvertAll(x => (JsonNode)x.ExpJson()).ToArray());
            if (shopItems.Count > 0)
                json["shopitems"] = new JsonArray(shopItems.ConvertAll(x => (JsonNode)x.ToJson()).ToArray());
            if (cosplays.Count > 0)
                json["cosplay"] = new JsonArray(cosplays.ConvertAll(x => (JsonNode)new JsonObject { ["id"] = x }).ToArray());
            return json;
        }

        void Block(JsonObject inJson, string inKey, int inKind)
        {
            SortedSet<int> ids;
            if (counts.TryGetValue(inKind, out ids))
                inJson[inKey] = player.CountsJson(inKind, player.Counts(inKind), ids);
        }
    }
}
