using System;
using System.Collections.Generic;
using Util;
using ZalviMex.NetworkData;

/// <summary>
/// Applies blocks of server data to the saved player (ManagerSave.GameSave): the whole save of the
/// sign-in reply (Set*), mails, items or materials taken by an event, items given away, equipment
/// sold.
/// </summary>
public class GameSave
{
    static unitPlayer Player { get { return ManagerSave.Player; } }

    #region Sign-in reply
    // The reply of Login_Signin and Login_Create is the whole save: ManagerSignIn.SyncPlayerData
    // hands it to each Set* in turn, SetPlayerInfo first. A block that is missing leaves that part
    // empty.

    /// <summary>
    /// Starts a new player record: "playerId", and "playerinfo" {player_name, gender, avatar,
    /// friend_code, leader (the support character), coin, crystal, buy_crystal, cp, friend_coin,
    /// biscuit, biscuit_time, equip_slot, friend_slot, tutorial (the finished tutorial flags),
    /// daily_date (the login-reward day), daily_count (the login days counted), last_time_reward,
    /// battle_sweep_time, battle_sweep_count, new_star_reward (the NewStarReward ids taken, one list
    /// per difficulty)}.
    /// </summary>
    public void SetPlayerInfo(JSONObject inJson)
    {
        ManagerSave.Player = new unitPlayer();
        Player.PlayerID = inJson.GetStrValue("playerId");
        if (!inJson.HasField("playerinfo"))
            return;
        JSONObject info = inJson["playerinfo"];
        Player.PlayerName = info.GetStrValue("player_name");
        Player.Gender = info.GetIntValue("gender");
        Player.PictureCode = info.GetIntValue("avatar");
        Player.FriendCode = info.GetStrValue("friend_code");
        Player.SupportId = info.GetIntValue("leader");
        Player.UpdatePlayerValues(info);
        if (info.HasField("biscuit_time"))
        {
            Player.PlayerBiscuitTime = Util.DateTimeHelper.GetDateTime(info.GetStrValue("biscuit_time"));
            ManagerMain.GameMain.BiscuitTime = Player.PlayerBiscuitTime;
        }
        Player.EquipSlot = info.GetIntValue("equip_slot");
        Player.FriendSlot = info.GetIntValue("friend_slot");
        Player.TutorialData.TutorialFlags = info.GetIntValue("tutorial");
        if (info.HasField("daily_date"))
            Player.DailyDate = Util.DateTimeHelper.GetDateTime(info.GetStrValue("daily_date"));
        Player.DailyCount = info.GetIntValue("daily_count");
        if (info.HasField("last_time_reward"))
            Player.LastTimerReward = Util.DateTimeHelper.GetDateTime(info.GetStrValue("last_time_reward"));
        if (info.HasField("battle_sweep_time"))
            Player.BattleSweepTime = Util.DateTimeHelper.GetDateTime(info.GetStrValue("battle_sweep_time"));
        Player.BattleSweepCount = info.GetIntValue("battle_sweep_count");
        JSONObject starRewards = info["new_star_reward"];
        for (int difficulty = 0; starRewards != null && difficulty < starRewards.Count; difficulty++)
        {
            for (int i = 0; i < starRewards[difficulty].Count; i++)
                Player.UpdateNewStarReward(starRewards[difficulty][i].IntNum, difficulty);
        }
    }

    /// <summary>"characters": the characters owned, each as unitCharacter.SetData(JSONObject) reads it.</summary>
    public void SetCharacters(JSONObject inJson)
    {
        Player.Characters.Clear();
        foreach (JSONObject node in ReadNodes(inJson, "characters"))
        {
            unitCharacter character = new unitCharacter();
            character.SetData(node);
            Player.Characters.Add(character);
        }
    }

    /// <summary>"character_fragment": {character_id, character_count} per character.</summary>
    public void SetCharacterFragments(JSONObject inJson)
    {
        Player.CharacterFragments = ReadList<CharacterFragmentData>(inJson, CharacterFragmentData.CharFragmentKey);
    }

    /// <summary>"equips": EquipData per equipment.</summary>
    public void SetEquips(JSONObject inJson)
    {
        Player.Equips = ReadList<EquipData>(inJson, "equips").ConvertAll(x => { unitEquip equip = new unitEquip(); equip.SetData(x); return equip; });
    }

    /// <summary>"items": ItemData per item.</summary>
    public void SetItems(JSONObject inJson)
    {
        Player.Items = ReadList<ItemData>(inJson, "items").ConvertAll(x => { unitItem item = new unitItem(); item.SetData(x); return item; });
    }

    /// <summary>"materials": MaterialData per material.</summary>
    public void SetMaterials(JSONObject inJson)
    {
        Player.Materials = ReadList<MaterialData>(inJson, "materials").ConvertAll(x => { unitMaterial material = new unitMaterial(); material.SetData(x); return material; });
    }

    /// <summary>"shopitems": ShopItemData per shop item.</summary>
    public void SetShopItems(JSONObject inJson)
    {
        Player.ShopItems = ReadList<ShopItemData>(inJson, "shopitems").ConvertAll(x => { unitShopItem shopItem = new unitShopItem(); shopItem.SetData(x); return shopItem; });
    }

    /// <summary>"teams": the battle teams, as revision/teamup answers them (TeamsData).</summary>
    public void SetTeams(JSONObject inJson)
    {
        if (inJson.HasField("teams"))
            Player.PlayerTeams = JsonHelper.JSONObjectToObject<TeamsData>(inJson["teams"]) ?? new TeamsData();
    }

    /// <summary>"pvp_teams": the PvP teams (TeamsData).</summary>
    public void SetPvpTeams(JSONObject inJson)
    {
        if (inJson.HasField("pvp_teams"))
            Player.PvpTeams = JsonHelper.JSONObjectToObject<TeamsData>(inJson["pvp_teams"]) ?? new TeamsData();
    }

    /// <summary>"useitems": the item ids in the battle item slots ("" for an empty slot), as Revision_UseItem sends them.</summary>
    public void SetUseItem(JSONObject inJson)
    {
        List<JSONObject> slots = ReadNodes(inJson, "useitems");
        for (int i = 0; i < Player.UsingItems.Length; i++)
            Player.UsingItems[i] = i < slots.Count && slots[i].str != null ? slots[i].str : string.Empty;
        Player.IsUsingItemDirty = false;
    }

    /// <summary>"ticket": TicketData per ticket.</summary>
    public void SetTickets(JSONObject inJson)
    {
        Player.Tickets.Clear();
        Player.UpdateTickets(ReadList<TicketData>(inJson, TicketData.TicketKey));
    }

    /// <summary>"mails": the mails held, each as AddMail reads it.</summary>
    public void SetMail(JSONObject inJson)
    {
        Player.Mails.Clear();
        Player.LastMailID = 0;
        if (!inJson.HasField("mails"))
            return;
        JSONObject mails = new JSONObject();
        mails.AddField("list", inJson["mails"]);
        AddMail(mails);
    }

    /// <summary>"default_map": the map the player is on (empty for none).</summary>
    public void SetServerDefaultMap(JSONObject inJson)
    {
        Player.ServerDefaultMap = inJson.GetStrValue("default_map");
    }

    /// <summary>"cosplay": {id} per cosplay owned.</summary>
    public void SetCosplay(JSONObject inJson)
    {
        Player.Cosplays = ReadList<CosplayData>(inJson, "cosplay").ConvertAll(x => x.id);
    }

    /// <summary>"toy": {index (the toy place), id (the shop item's uuid), buff (its BuffData)} per toy place holding a toy.</summary>
    public void SetToys(JSONObject inJson)
    {
        foreach (JSONObject node in ReadNodes(inJson, "toy"))
        {
            Player.InteractiveData.SetToySlot(node.GetIntValue("index"), node.GetStrValue("id"));
            Player.Buffs.SetToyBuff(node.GetIntValue("index"), JsonHelper.JSONObjectToObject<BuffData>(node["buff"]));
        }
    }

    /// <summary>"applydecorations": the applied decoration of each type; "decorations": {id} per decoration owned.</summary>
    public void SetDecorations(JSONObject inJson)
    {
        if (inJson.HasField("applydecorations"))
            Player.ApplyDecorations = ReadNodes(inJson, "applydecorations").ConvertAll(x => x.IntNum);
        Player.Decorations = ReadList<DecorationData>(inJson, "decorations").ConvertAll(x => x.id);
    }

    /// <summary>"friends": the friends, each as an Info_Friends list entry (FriendInfoData.SetData).</summary>
    public void SetPlayerFriends(JSONObject inJson)
    {
        List<UGui.FriendInfoData> friends = new List<UGui.FriendInfoData>();
        foreach (JSONObject node in ReadNodes(inJson, UGui.FriendInfoData.JsonKey))
        {
            UGui.FriendInfoData friend = new UGui.FriendInfoData();
            friend.AddIndex = friends.Count;
            friend.SetData(node);
            friend.IsFriend = 1;
            friends.Add(friend);
        }
        Player.SetPlayerFriends(friends);
    }

    static List<JSONObject> ReadNodes(JSONObject inJson, string inKey)
    {
        List<JSONObject> nodes = new List<JSONObject>();
        if (inJson == null || !inJson.HasField(inKey))
            return nodes;
        JSONObject list = inJson[inKey];
        for (int i = 0; i < list.Count; i++)
            nodes.Add(list[i]);
        return nodes;
    }

    static List<T> ReadList<T>(JSONObject inJson, string inKey)
    {
        return ReadNodes(inJson, inKey).ConvertAll(x => JsonHelper.JSONObjectToObject<T>(x));
    }
    #endregion

    #region Mails
    /// <summary>
    /// Adds the mails of an Info_Mails reply ("list": {id, title, content, sender, create_time,
    /// expire_time, gift: [[kind, id, count]...]}); a mail already held is not added twice.
    /// </summary>
    public void AddMail(JSONObject inJson)
    {
        if (inJson == null || !inJson.HasField("list"))
            return;
        JSONObject list = inJson["list"];
        for (int i = 0; i < list.Count; i++)
        {
            JSONObject node = list[i];
            long mailId = node["id"].LongNum;
            if (Player.Mails.Exists(x => x.MailID == mailId))
                continue;
            baseMail mail = new baseMail();
            mail.MailID = mailId;
            mail.MailTitle = node.GetStrValue("title");
            mail.MailContent = node.GetStrValue("content");
            mail.MailSenderID = node.GetStrValue("sender");
            mail.CreateMailTime = Util.DateTimeHelper.GetDateTime(node.GetStrValue("create_time"));
            mail.ExpireMailTime = Util.DateTimeHelper.GetDateTime(node.GetStrValue("expire_time"));
            mail.MailGiftList = new List<baseGift>();
            if (node.HasField("gift"))
            {
                JSONObject gifts = node["gift"];
                for (int g = 0; g < gifts.Count; g++)
                {
                    mail.MailGiftList.Add(new baseGift
                    {
                        GiftKind = (E_OwnerKind)gifts[g][0].IntNum,
                        GiftID = gifts[g][1].IntNum,
                        GiftCount = gifts[g][2].IntNum
                    });
                }
            }
            Player.Mails.Add(mail);
        }
        UpdateMailIndex();
    }

    public void DecMail(long inMailId)
    {
        Player.Mails.RemoveAll(x => x.MailID == inMailId);
    }

    /// <summary>Keeps the mails newest first and LastMailID at the highest id held.</summary>
    public void UpdateMailIndex()
    {
        Player.Mails.Sort((a, b) => b.MailID.CompareTo(a.MailID));
        foreach (baseMail mail in Player.Mails)
        {
            if (mail.MailID > Player.LastMailID)
                Player.LastMailID = mail.MailID;
        }
    }
    #endregion

    #region Items, materials, equipment
    /// <summary>Applies the reply's "take" list to the items held.</summary>
    public void FinishDecItems(JSONObject inJson)
    {
        foreach (Take take in ReadTakes(inJson))
            NetworkUpdate.TakeUpdateItem(take);
    }

    /// <summary>Applies the reply's "take" list to the materials held.</summary>
    public void FinishDecMaterials(JSONObject inJson)
    {
        foreach (Take take in ReadTakes(inJson))
            NetworkUpdate.TakeUpdateMaterial(take);
    }

    static List<Take> ReadTakes(JSONObject inJson)
    {
        List<Take> takes = new List<Take>();
        if (inJson == null || !inJson.HasField("take"))
            return takes;
        JSONObject list = inJson["take"];
        for (int i = 0; i < list.Count; i++)
        {
            takes.Add(new Take
            {
                kind = list[i].GetIntValue("kind"),
                id = list[i].GetIntValue("id"),
                surplusNum = list[i].GetIntValue("surplusNum"),
                uuid = list[i].GetStrValue("uuid")
            });
        }
        return takes;
    }

    /// <summary>Sets the count of an item held; an item not held is added with that count.</summary>
    public void UpdateItem(int inDataId, int inCount)
    {
        unitItem item = Player.FindItem(inDataId);
        if (item == null)
        {
            item = new unitItem();
            item.Item_SetInfo(inDataId);
            Player.Items.Add(item);
        }
        item.OwnerCount = inCount;
    }

    public void DecItemByDataID(int inDataId)
    {
        Player.Items.RemoveAll(x => x.DataID == inDataId);
    }

    /// <summary>
    /// Applies the "characters" of the battle-end reply (level, exp, total exp and friendship of
    /// each character that fought) to the characters held; one not held (a friend's helper) is
    /// skipped.
    /// </summary>
    public void UpdateCharacter(JSONObject inJson)
    {
        List<ZalviMex.BattleEndCharacterData> list = ZalviMex.BattleEndCharacterData.DecodeBattleEndData(inJson);
        for (int i = 0; i < list.Count; i++)
        {
            unitCharacter character = Player.FindCharacter(list[i].character_id);
            if (character == null)
                continue;

            character.Level = list[i].character_level;
            character.Exp = list[i].character_exp;
            character.TotalExp = list[i].character_allexp;
            character.MoodValue = list[i].character_friendship;
        }
    }

    /// <summary>Sets the count of a material held (0 or less removes it); a material not held is added.</summary>
    public void UpdateMaterial(int inDataId, int inCount)
    {
        unitMaterial material = Player.FindMaterial(inDataId);
        if (inCount <= 0)
        {
            if (material != null)
                Player.Materials.Remove(material);
            return;
        }
        if (material == null)
        {
            material = new unitMaterial();
            material.Material_SetInfo(inDataId);
            Player.Materials.Add(material);
        }
        material.Count = inCount;
    }

    /// <summary>Adds an equipment the server made (an EquipData) and returns it.</summary>
    public unitEquip AddEquip(JSONObject inJson)
    {
        unitEquip equip = new unitEquip();
        equip.SetData(JsonHelper.JSONObjectToObject<EquipData>(inJson));
        Player.Equips.RemoveAll(x => x.UUID == equip.UUID);
        Player.Equips.Add(equip);
        return equip;
    }

    /// <summary>Replaces a held equipment with the server's EquipData of it (after reinforcing); one not held is added.</summary>
    public unitEquip UpdateEquip(JSONObject inJson)
    {
        EquipData data = JsonHelper.JSONObjectToObject<EquipData>(inJson);
        unitEquip equip = Player.FindEquip(data.equip_uuid);
        if (equip == null)
            return AddEquip(inJson);
        equip.SetData(data);
        return equip;
    }

    /// <summary>
    /// Reply of Revision_Equip: "equips", the EquipData of each equipment whose wearer changed
    /// (equip_characterid 0 when taken off); each character wears what the reply says.
    /// </summary>
    public void EquipBack(JSONObject inJson)
    {
        foreach (JSONObject node in ReadNodes(inJson, "equips"))
        {
            unitEquip equip = UpdateEquip(node);
            foreach (unitCharacter character in Player.Characters)
            {
                if (character.EquipUUID == equip.UUID && character.DataID != equip.CharacterID)
                    character.EquipUUID = string.Empty;
            }
            unitCharacter wearer = equip.CharacterID == 0 ? null : Player.FindCharacter(equip.CharacterID);
            if (wearer != null)
                wearer.EquipUUID = equip.UUID;
        }
    }

    /// <summary>Reply of Revision_UnEquip: "character_id", the character that wears nothing now.</summary>
    public void UnEquip(JSONObject inJson)
    {
        unitCharacter character = Player.FindCharacter(inJson.GetIntValue("character_id"));
        if (character == null)
            return;
        unitEquip equip = Player.FindEquip(character.EquipUUID);
        if (equip != null)
            equip.CharacterID = 0;
        character.EquipUUID = string.Empty;
    }

    /// <summary>Reply of Item_SupplyReload: "supply_count", the supply refills bought.</summary>
    public void SetItemSupplyInfo(JSONObject inJson)
    {
        if (inJson != null && inJson.HasField("supply_count"))
            Player.SupplyCount = inJson.GetIntValue("supply_count");
    }

    /// <summary>The refilled items of Item_SupplyReload: an ItemData per item, its new count.</summary>
    public void SupplyReloadItem(JSONObject inList)
    {
        if (inList == null)
            return;
        for (int i = 0; i < inList.Count; i++)
        {
            ItemData data = JsonHelper.JSONObjectToObject<ItemData>(inList[i]);
            UpdateItem(data.item_id, data.item_count);
        }
    }

    /// <summary>Removes a sold equipment and takes it off the character wearing it.</summary>
    public void DecEquip(string inUUID)
    {
        Player.Equips.RemoveAll(x => x.UUID == inUUID);
        foreach (unitCharacter character in Player.Characters)
        {
            if (character.EquipUUID == inUUID)
                character.EquipUUID = string.Empty;
        }
    }
    #endregion
}
