// Stands in for the game server's answers of the team, character, equipment, item and mixing screens: teams, pet names, fragments and training, equipping, reinforcing, evolving and selling equipment, recipes and mixing.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The rename ticket (ChangeNickNamePanel.ChangeNameTicketNum); without one a rename costs Parameter ChangeName crystals.</summary>
        public const int RenameTicket = 20104;
        /// <summary>What a pet interaction adds to the pet's mood (at most MoodMax) and exp, and how long until the next one.</summary>
        public const int InteractiveMood = 5;
        public const int MoodMax = 100;
        public const int InteractiveExp = 10;
        public const int InteractiveMinutes = 30;

        partial void AddTeamRoutes()
        {
            Route("revision/teamup", SaveTeams);
            Route("character/changeName", ChangeCharacterName);
            Route("revision/makeBadge", SummonCharacter);
            Route("character/teaching", TrainCharacter);
            Route("character/forgotten", ResetTraining);
            Route("character/interactive", InteractWithPet);
            Route("Revision/Revision_Equip", EquipOn);
            Route("Revision/Revision_UnEquip", EquipOff);
            Route("Item/Item_Reinforce", ReinforceEquip);
            Route("Item/Item_Evolution", EvolveEquip);
            Route("equip/sell", SellEquips);
            Route("Revision/Revision_Skilltree", LearnRecipe);
            Route("mixtable/upgrade", UpgradeMixTable);
            Route("Info/Info_Flags_MixTable", MixTableFlags);
            Route("Item/Item_Mix", MixItem);
        }

        /// <summary>A list entry's text ("" when it is not a string).</summary>
        static string Text(JsonNode inNode)
        {
            string text;
            return inNode is JsonValue value && value.TryGetValue(out text) ? text : string.Empty;
        }

        static ServerError Refused(string inWhy)
        {
            return new ServerError(ErrorCode.BadRequest, inWhy);
        }

        /// <summary>The owned character of the body's field; refused when the player has none.</summary>
        static OwnedCharacter OwnCharacter(Player inPlayer, JsonObject inBody, string inKey)
        {
            OwnedCharacter character = inPlayer.Character(Int(inBody, inKey));
            if (character == null)
                throw Refused("no such character");
            return character;
        }

        /// <summary>The owned equipment of the uuid; refused when the player has none.</summary>
        static OwnedEquip OwnEquip(Player inPlayer, string inUuid)
        {
            OwnedEquip equip = inPlayer.Equip(inUuid);
            if (equip == null)
                throw Refused("no such equipment");
            return equip;
        }

        /// <summary>
        /// CharacterInfoPanel closing (ConnectRevision.RequestSaveTeamup) {teams: {team_index,
        /// battle_teams: [{leader, members}]}}: the three teams of four, an id the player does not
        /// own left empty, each leader a slot of its team. Answers the teams as saved.
        /// </summary>
        JsonObject SaveTeams(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject teams = inRequest.Body["teams"] as JsonObject ?? new JsonObject();
            JsonArray list = teams["battle_teams"] as JsonArray ?? new JsonArray();
            for (int i = 0; i < player.Teams.Length; i++)
            {
                JsonObject team = i < list.Count ? list[i] as JsonObject : null;
                List<int> members = Tables.Ints(team, "members");
                for (int slot = 0; slot < player.Teams[i].Length; slot++)
                {
                    int id = slot < members.Count ? members[slot] : 0;
                    player.Teams[i][slot] = player.Character(id) != null && Array.IndexOf(player.Teams[i], id, 0, slot) < 0 ? id : 0;
                }
                player.TeamLeaders[i] = Math.Clamp(Int(team ?? new JsonObject(), "leader"), 0, player.Teams[i].Length - 1);
            }
            player.TeamIndex = Math.Clamp(Int(teams, "team_index"), 0, player.Teams.Length - 1);
            return new JsonObject { ["teams"] = player.TeamsWithLeadersJson() };
        }

        /// <summary>
        /// ChangeNickNamePanel {id, name}: the first name is free, then one rename ticket, else
        /// Parameter ChangeName crystals. Answers the crystals and, when a ticket was used, the
        /// ticket left {ticket_id, ticket_count}.
        /// </summary>
        JsonObject ChangeCharacterName(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = OwnCharacter(player, inRequest.Body, "id");
            string name = Str(inRequest.Body, "name").Trim();
            if (name.Length == 0 || name == character.CustomName)
                throw Refused("the name is empty or unchanged");

            JsonObject reply = new JsonObject();
            if (character.CustomName.Length > 0)
            {
                if (player.Holds(OwnerKind.Ticket, RenameTicket) > 0)
                {
                    player.Change(OwnerKind.Ticket, RenameTicket, -1);
                    reply["ticket"] = new JsonObject { ["ticket_id"] = RenameTicket, ["ticket_count"] = player.Holds(OwnerKind.Ticket, RenameTicket) };
                }
                else
                {
                    int price = Tables.Parameter("ChangeName", 100);
                    if (player.Crystal < price)
                        throw Refused("too few crystals");
                    player.Change(OwnerKind.Crystal, 0, -price);
                }
            }
            character.CustomName = name;
            reply["crystal"] = player.Crystal;
            reply["buy_crystal"] = player.BuyCrystal;
            return reply;
        }

        /// <summary>
        /// ManagerSave.DoSummon {id}: a pet not owned yet, for Characters.SummonCount of its
        /// fragments. Answers the fragments left (destroy) and the pet (reward).
        /// </summary>
        JsonObject SummonCharacter(Request inRequest)
        {
            Player player = Me(inRequest);
            int id = Int(inRequest.Body, "id");
            JsonObject row = Tables.Row("Characters", id);
            int cost = Tables.Int(row, "SummonCount");
            if (row == null || player.Character(id) != null || player.Holds(OwnerKind.CharacterFragment, id) < cost)
                throw Refused("cannot summon this pet");
            JsonArray destroy = new JsonArray(player.Take(OwnerKind.CharacterFragment, id, cost));
            return new JsonObject
            {
                ["destroy"] = destroy,
                ["reward"] = new Reward(player, DateTime.UtcNow).Give(OwnerKind.Character, id, 1).ToJson(),
            };
        }

        /// <summary>The most trainings of the level cap: until Parameter CharacterMaxLevel_&lt;join&gt; plus TrainingCharacterLevel each reaches CharacterMaxLevel.</summary>
        static bool LevelCapTrainable(OwnedCharacter inCharacter, JsonObject inRow)
        {
            int step = Tables.Parameter("TrainingCharacterLevel");
            int cap = Tables.Parameter("CharacterMaxLevel_" + Tables.Int(inRow, "JoinType")) + inCharacter.RankLv * step;
            return step > 0 && cap < Tables.Parameter("CharacterMaxLevel");
        }

        /// <summary>
        /// CharacterFragmentPage {id, action}: action 0 raises the pet's level cap (rank), action n
        /// its skill n (to skill level TrainingData.SkillMaxLevel), each for Characters.TrainingCount
        /// of its fragments. Answers the fragments left (destroy), the pet and the action.
        /// </summary>
        JsonObject TrainCharacter(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = OwnCharacter(player, inRequest.Body, "id");
            JsonObject row = Tables.Row("Characters", character.Id);
            int action = Int(inRequest.Body, "action");
            int cost = Tables.Int(row, "TrainingCount");
            if (player.Holds(OwnerKind.CharacterFragment, character.Id) < cost)
                throw Refused("too few fragments");
            if (action == 0)
            {
                if (!LevelCapTrainable(character, row))
                    throw Refused("the level cap is at its most");
                character.RankLv++;
            }
            else
            {
                if (action > character.RankSkill.Length || 1 + (character.RankSkill[action - 1] + 1) * Tables.Parameter("TrainingSkillLevel") > 5)
                    throw Refused("the skill is at its most");
                character.RankSkill[action - 1]++;
            }
            return new JsonObject
            {
                ["destroy"] = new JsonArray(player.Take(OwnerKind.CharacterFragment, character.Id, cost)),
                ["character"] = character.ToJson(),
                ["action"] = action,
            };
        }

        /// <summary>
        /// CharacterFragmentPage's reset {id, action}: undoes the trainings of skill n (action n &gt;
        /// 0) for Parameter Resetskill crystals; the fragments they took come back. Answers the
        /// reward (fragments, with the crystals left among its player values), the pet, the action
        /// and the crystals.
        /// </summary>
        JsonObject ResetTraining(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = OwnCharacter(player, inRequest.Body, "id");
            int action = Int(inRequest.Body, "action");
            int price = Tables.Parameter("Resetskill");
            if (action < 1 || action > character.RankSkill.Length || character.RankSkill[action - 1] == 0)
                throw Refused("nothing to reset");
            if (player.Crystal < price)
                throw Refused("too few crystals");
            player.Change(OwnerKind.Crystal, 0, -price);
            int back = character.RankSkill[action - 1] * Tables.Int(Tables.Row("Characters", character.Id), "TrainingCount");
            character.RankSkill[action - 1] = 0;
            JsonObject reward = new Reward(player, DateTime.UtcNow).Give(OwnerKind.CharacterFragment, character.Id, back).ToJson();
            ((JsonArray)reward["player"]).Add(new JsonArray(OwnerKind.Crystal, player.Crystal));
            return new JsonObject
            {
                ["reward"] = reward,
                ["character"] = character.ToJson(),
                ["action"] = action,
                ["crystal"] = player.Crystal,
            };
        }

        /// <summary>
        /// ConnectCharacter.RequestInteractive {action, character_id, score}: a walk, feed or award
        /// with the pet lifts its mood and gives it exp, once every InteractiveMinutes. Answers the
        /// action, the pet's mood, level and exp, today's count of that action (amount) and when the
        /// next is open (retime).
        /// </summary>
        JsonObject InteractWithPet(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = OwnCharacter(player, inRequest.Body, "character_id");
            int action = Int(inRequest.Body, "action");
            if (action < 1 || action > 3)
                throw Refused("no such interaction");
            DateTime now = DateTime.UtcNow;
            if (player.InteractiveDay != now.Date)
            {
                player.InteractiveDay = now.Date;
                player.Interactions.Clear();
            }
            int count;
            player.Interactions.TryGetValue(action, out count);
            player.Interactions[action] = count + 1;
            character.Mood = Math.Min(MoodMax, character.Mood + InteractiveMood);
            character.AddExp(InteractiveExp);
            return new JsonObject
            {
                ["type"] = action,
                ["time"] = Time(now),
                ["character_id"] = character.Id,
                ["character_mood"] = character.Mood,
                ["character_lv"] = character.Level,
                ["character_exp"] = character.Exp,
                ["character_totalexp"] = character.AllExp,
                ["amount"] = count + 1,
                ["retime"] = Time(now.AddMinutes(InteractiveMinutes)),
            };
        }

        /// <summary>
        /// EquipmentPanel {equip: {character_id, equip_uuid}}: the pet wears the equipment, taken
        /// off whoever wore it; the pet's old one comes off. Answers each equipment changed (equips).
        /// </summary>
        JsonObject EquipOn(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject body = inRequest.Body["equip"] as JsonObject ?? new JsonObject();
            OwnedCharacter character = OwnCharacter(player, body, "character_id");
            OwnedEquip equip = OwnEquip(player, Str(body, "equip_uuid"));
            JsonArray changed = new JsonArray();
            OwnedEquip old = player.Equip(character.Equip);
            if (old != null && old != equip)
            {
                old.CharacterId = 0;
                changed.Add(old.ToJson());
            }
            OwnedCharacter wearer = player.Character(equip.CharacterId);
            if (wearer != null)
                wearer.Equip = string.Empty;
            equip.CharacterId = character.Id;
            character.Equip = equip.Uuid;
            changed.Add(equip.ToJson());
            return new JsonObject { ["equips"] = changed };
        }

        /// <summary>EquipmentPanel {character_id}: the pet's equipment comes off. Answers the pet.</summary>
        JsonObject EquipOff(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedCharacter character = OwnCharacter(player, inRequest.Body, "character_id");
            OwnedEquip equip = player.Equip(character.Equip);
            if (equip != null)
                equip.CharacterId = 0;
            character.Equip = string.Empty;
            return new JsonObject { ["character_id"] = character.Id };
        }

        /// <summary>
        /// The exp of each level of an equipment (its Equips.BaseGrow class in Classes, up to
        /// MaxLevel, the last 0), as the client's GlowClassBar counts levels.
        /// </summary>
        static List<int> EquipExpList(JsonObject inRow)
        {
            List<int> list = new List<int>();
            int maxLevel = Tables.Int(inRow, "MaxLevel", 1);
            foreach (JsonObject classRow in Tables.Rows("Classes"))
            {
                if (Tables.Int(classRow, "Class") != Tables.Int(inRow, "BaseGrow") || !(classRow["ClassList"] is JsonArray levels))
                    continue;
                foreach (JsonNode level in levels)
                {
                    if (list.Count < maxLevel && level is JsonObject json)
                        list.Add(Tables.Int(json, "Exp"));
                }
            }
            if (list.Count > 0)
                list[list.Count - 1] = 0;
            return list;
        }

        /// <summary>Sets an equipment's level and exp into that level from all its exp.</summary>
        static void CountEquipLevel(OwnedEquip inEquip, JsonObject inRow)
        {
            int exp = inEquip.AllExp;
            int level = 1;
            List<int> list = EquipExpList(inRow);
            for (int i = 0; i < list.Count; i++)
            {
                level = i + 1;
                if (exp < list[i])
                    break;
                exp -= list[i];
            }
            inEquip.Level = level;
            inEquip.Exp = exp;
        }

        /// <summary>An equipment's stars: its table Star and its quality.</summary>
        static int EquipStar(OwnedEquip inEquip)
        {
            return Tables.Int(Tables.Row("Equips", inEquip.Id), "Star") + inEquip.Quality;
        }

        /// <summary>
        /// EquipReinforcePanel {equipuuid, equips: [uuid]}: the spare equipment (not worn) is used
        /// up into the target for its MaterialExp and its own exp, each costing Parameter
        /// EquipReinforce_&lt;stars&gt; coins. Answers the target (equip), the uuids used up
        /// (equips) and the coins.
        /// </summary>
        JsonObject ReinforceEquip(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedEquip target = OwnEquip(player, Str(inRequest.Body, "equipuuid"));
            JsonObject row = Tables.Row("Equips", target.Id);
            List<OwnedEquip> materials = new List<OwnedEquip>();
            foreach (JsonNode node in inRequest.Body["equips"] as JsonArray ?? new JsonArray())
            {
                OwnedEquip material = OwnEquip(player, Text(node));
                if (material == target || material.CharacterId != 0 || materials.Contains(material))
                    throw Refused("this equipment cannot be used up");
                materials.Add(material);
            }
            if (materials.Count == 0 || target.Level >= Tables.Int(row, "MaxLevel", 1))
                throw Refused("nothing to reinforce");
            int coin = 0;
            int exp = 0;
            foreach (OwnedEquip material in materials)
            {
                coin += Tables.Parameter("EquipReinforce_" + EquipStar(material));
                exp += Tables.Int(Tables.Row("Equips", material.Id), "MaterialExp") + material.AllExp;
            }
            if (player.Coin < coin)
                throw Refused("too few coins");
            player.Change(OwnerKind.Coin, 0, -coin);
            JsonArray used = new JsonArray();
            foreach (OwnedEquip material in materials)
            {
                player.Equips.Remove(material);
                used.Add(material.Uuid);
            }
            target.AllExp += exp;
            CountEquipLevel(target, row);
            return new JsonObject { ["equip"] = target.ToJson(), ["equips"] = used, ["coin"] = player.Coin };
        }

        /// <summary>
        /// EquipEvolutionsPanel {equipuuid, evolutionid}: a max-level equipment becomes one of its
        /// Equips.Evolutions (level 1, same quality), for the new one's Formula and EvolutionPrice
        /// coins. Answers the new equipment, the old uuid and the formula's counts left (oldinfo)
        /// and the coins.
        /// </summary>
        JsonObject EvolveEquip(Request inRequest)
        {
            Player player = Me(inRequest);
            OwnedEquip old = OwnEquip(player, Str(inRequest.Body, "equipuuid"));
            JsonObject oldRow = Tables.Row("Equips", old.Id);
            int evolutionId = Int(inRequest.Body, "evolutionid");
            JsonObject row = Tables.Row("Equips", evolutionId);
            if (row == null || !Tables.Ints(oldRow, "Evolutions").Contains(evolutionId) || old.Level < Tables.Int(oldRow, "MaxLevel", 1))
                throw Refused("this equipment cannot evolve into that");
            JsonArray formula = row["Formula"] as JsonArray ?? new JsonArray();
            int price = Tables.Int(row, "EvolutionPrice");
            if (player.Coin < price || !player.HoldsAll(formula))
                throw Refused("too few coins or materials");
            player.Change(OwnerKind.Coin, 0, -price);
            JsonArray left = new JsonArray();
            foreach (JsonNode node in formula)
            {
                JsonObject cost = (JsonObject)node;
                left.Add(player.Take(Tables.Int(cost, "GiftKind"), Tables.Int(cost, "GiftID"), Tables.Int(cost, "GiftCount"))["surplusNum"].DeepClone());
            }
            OwnedCharacter wearer = player.Character(old.CharacterId);
            if (wearer != null)
                wearer.Equip = string.Empty;
            player.Equips.Remove(old);
            OwnedEquip evolved = new OwnedEquip { Id = evolutionId, Quality = old.Quality, Prop = old.Prop, Created = DateTime.UtcNow };
            player.Equips.Add(evolved);
            return new JsonObject
            {
                ["newequip"] = evolved.ToJson(),
                ["oldinfo"] = new JsonObject { ["equip"] = old.Uuid, ["formula"] = left },
                ["coin"] = player.Coin,
            };
        }

        /// <summary>
        /// ConnectRevision.RequestEquipSell {kind, list: [uuid]}: each equipment nobody wears is
        /// sold for Parameter EquipSell_&lt;stars&gt; coins. Answers the coins and the uuids sold.
        /// </summary>
        JsonObject SellEquips(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonArray sold = new JsonArray();
            foreach (JsonNode node in inRequest.Body["list"] as JsonArray ?? new JsonArray())
            {
                OwnedEquip equip = player.Equip(Text(node));
                if (equip == null || equip.CharacterId != 0)
                    continue;
                player.Change(OwnerKind.Coin, 0, Tables.Parameter("EquipSell_" + EquipStar(equip)));
                player.Equips.Remove(equip);
                sold.Add(equip.Uuid);
            }
            return new JsonObject { ["coin"] = player.Coin, ["list"] = sold };
        }

        /// <summary>
        /// RecipesPanel {id}: learns the Skilltree node's mix (at level 1) for its Cp creative
        /// points, once its PreSkills are learnt and its RequestEventID is done. Answers the mix
        /// id and the points left (cp).
        /// </summary>
        JsonObject LearnRecipe(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject node = Tables.Row("Skilltree", Int(inRequest.Body, "id"));
            int mixId = Tables.Int(node, "MixId");
            int cost = Tables.Int(node, "Cp");
            if (node == null || Tables.Int(node, "Enable") == 0 || player.MixTables.ContainsKey(mixId))
                throw Refused("this recipe cannot be learnt");
            foreach (int pre in Tables.Ints(node, "PreSkills"))
            {
                if (pre > 0 && !player.MixTables.ContainsKey(Tables.Int(Tables.Row("Skilltree", pre), "MixId")))
                    throw Refused("a recipe before it is not learnt");
            }
            int eventId = Tables.Int(node, "RequestEventID");
            if ((eventId > 0 && !player.EventsDone.Contains(eventId)) || player.Creative < cost)
                throw Refused("the recipe is locked or too dear");
            player.Change(OwnerKind.CreativePoint, 0, -cost);
            player.MixTables[mixId] = 1;
            return new JsonObject { ["id"] = mixId, ["cp"] = player.Creative };
        }

        /// <summary>The learnt mix of the body's id and its Items row; refused when not learnt.</summary>
        static JsonObject LearntMix(Player inPlayer, JsonObject inBody, out JsonObject outItem)
        {
            JsonObject mix = Tables.Row("Mix", Int(inBody, "id"));
            if (mix == null || !inPlayer.MixTables.ContainsKey(Tables.Int(mix, "ID")))
                throw Refused("this mix is not learnt");
            outItem = Tables.Row("Items", Tables.Int(mix, "ItemId"));
            return mix;
        }

        /// <summary>
        /// MixLevelPanel {id}: the mix goes up a level for the cost of that level in its item's
        /// Items.LevelCosts (creative points and a material). Answers what was taken, the points
        /// left and the mix {flags_mixtable_id, lv}.
        /// </summary>
        JsonObject UpgradeMixTable(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject item;
            JsonObject mix = LearntMix(player, inRequest.Body, out item);
            int id = Tables.Int(mix, "ID");
            int level = player.MixTables[id] + 1;
            JsonObject cost = null;
            foreach (JsonNode node in item == null ? new JsonArray() : item["LevelCosts"] as JsonArray ?? new JsonArray())
            {
                if (node is JsonObject json && Tables.Int(json, "Level") == level)
                    cost = json;
            }
            int points = Tables.Int(cost, "CreativePoint");
            int material = Tables.Int(cost, "MaterialId");
            int count = Tables.Int(cost, "Count");
            if (cost == null || level > Tables.Int(item, "MaxLevel", 1))
                throw Refused("the mix is at its top level");
            if (player.Creative < points || player.Holds(OwnerKind.Material, material) < count)
                throw Refused("too few creative points or materials");
            player.Change(OwnerKind.CreativePoint, 0, -points);
            player.MixTables[id] = level;
            return new JsonObject
            {
                ["take"] = new JsonArray(player.Take(OwnerKind.Material, material, count)),
                ["cp"] = player.Creative,
                ["mixtable"] = new JsonObject { ["flags_mixtable_id"] = id, ["lv"] = level },
            };
        }

        /// <summary>SaveFlags.RefreshMixtableFlags: the mixes learnt (list).</summary>
        JsonObject MixTableFlags(Request inRequest)
        {
            return new JsonObject { ["list"] = Me(inRequest).MixTablesJson() };
        }

        /// <summary>
        /// MixItemPanel {id}: a learnt mix makes one of its item from its Formula's materials.
        /// Answers what was taken and the item (reward).
        /// </summary>
        JsonObject MixItem(Request inRequest)
        {
            Player player = Me(inRequest);
            JsonObject item;
            JsonObject mix = LearntMix(player, inRequest.Body, out item);
            JsonArray formula = mix["Formula"] as JsonArray ?? new JsonArray();
            if (item == null || !player.HoldsAll(formula))
                throw Refused("too few materials");
            JsonArray take = new JsonArray();
            foreach (JsonNode node in formula)
            {
                JsonObject cost = (JsonObject)node;
                take.Add(player.Take(Tables.Int(cost, "GiftKind"), Tables.Int(cost, "GiftID"), Tables.Int(cost, "GiftCount")));
            }
            return new JsonObject
            {
                ["take"] = take,
                ["reward"] = new Reward(player, DateTime.UtcNow).Give(OwnerKind.Item, Tables.Int(item, "ID"), 1).ToJson(),
            };
        }
    }
}
