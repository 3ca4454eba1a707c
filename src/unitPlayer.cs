using System;
using System.Collections.Generic;
using Iap;
using UGui;
using UnityEngine;
using ZalviMex.NetworkData;

/// <summary>
/// The signed-in player's record: values, characters, equipment, items, friends, teams and the
/// other player-side state the screens read. Server replies update it through the Update* and
/// Set* methods.
/// </summary>
public class unitPlayer
{
    #region Player values
    public string PlayerID = string.Empty;
    public string PlayerName = string.Empty;
    public string FacebookID = string.Empty;
    public string FriendCode = string.Empty;
    public int Gender;
    /// <summary>The avatar picture chosen by the player.</summary>
    public int PictureCode;
    /// <summary>The character shown to other players as the player's supporter.</summary>
    public int SupportId;

    public int PlayerCoin;
    /// <summary>All crystals, free and bought.</summary>
    public int PlayerCrystal;
    /// <summary>The bought crystals, the only ones that can be given to friends.</summary>
    public int RealCrystal;
    public int PlayerCreative;
    /// <summary>Battle-item supply refills bought (Item_SupplyReload's "supply_count").</summary>
    public int SupplyCount;
    public int GetSupplyCount { get { return SupplyCount; } }
    public int FriendCoin;
    public int PlayerBiscuit;
    /// <summary>When the next biscuit comes back.</summary>
    public DateTime PlayerBiscuitTime;

    public DateTime BattleSweepTime;
    public int BattleSweepCount;
    /// <summary>The NewStarReward IDs claimed, one list per difficulty, indexed by (int)eBattleDifficulty.</summary>
    public List<List<int>> NewStarRewards = new List<List<int>>();
    public DateTime LastTimerReward;
    public DateTime DailyDate;
    /// <summary>The login days counted for the daily login reward (1 on the first).</summary>
    public int DailyCount;
    /// <summary>When the current daily missions end.</summary>
    public DateTime MissionClearTime;
    /// <summary>How many equipments the player can hold.</summary>
    public int EquipSlot;
    public bool FcGiftTaken;
    public int AnnounceCount;
    public string ServerDefaultMap = string.Empty;
    /// <summary>The applied decoration of each decoration type; null for the defaults.</summary>
    public List<int> ApplyDecorations;
    public TutorialInfo TutorialData = new TutorialInfo();
    public List<NotifyTip> NotifyTips = new List<NotifyTip>();
    #endregion

    #region Owned things
    public List<unitCharacter> Characters = new List<unitCharacter>();
    public List<CharacterFragmentData> CharacterFragments = new List<CharacterFragmentData>();
    /// <summary>Characters got since the player last looked, by id.</summary>
    public List<int> NewCharacters = new List<int>();
    public List<int> FavoriteCharacters = new List<int>();
    public List<unitEquip> Equips = new List<unitEquip>();
    public List<unitItem> Items = new List<unitItem>();
    public List<unitMaterial> Materials = new List<unitMaterial>();
    public List<unitShopItem> ShopItems = new List<unitShopItem>();
    public List<unitTicket> Tickets = new List<unitTicket>();
    /// <summary>The ids of the cosplays (skins) owned.</summary>
    public List<int> Cosplays = new List<int>();
    /// <summary>The ids of the decorations owned.</summary>
    public List<int> Decorations = new List<int>();
    public List<ShopRecord> ShopRecords = new List<ShopRecord>();
    public List<baseMail> Mails = new List<baseMail>();
    /// <summary>The highest mail id held; mails are asked for after it.</summary>
    public long LastMailID;
    #endregion

    #region Teams and other systems
    /// <summary>The player's battle teams.</summary>
    public TeamsData PlayerTeams = new TeamsData();
    public TeamsData PvpTeams = new TeamsData();
    /// <summary>The index of the battle team in use (sent as team_id when a battle begins).</summary>
    public int TeamIndex { get { return PlayerTeams.team_index; } }
    /// <summary>Item ids put in the five battle item slots; an empty string is an empty slot.</summary>
    public string[] UsingItems = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    /// <summary>Set when UsingItems changed since they were last sent to the server.</summary>
    public bool IsUsingItemDirty;
    public unitInteractiveData InteractiveData = new unitInteractiveData();
    public BuffInfo Buffs = new BuffInfo();
    public PlayerGuildData GuildInfo = new PlayerGuildData();
    public List<GuildProductInfo> mProductList = new List<GuildProductInfo>();
    public RecruitInfo MyRecruit = new RecruitInfo();
    public VipInfo VipInfo = new VipInfo();
    public ActivityRecords ActivityRecords = new ActivityRecords();
    public ActivityExchangeInfo ActivityExchange = new ActivityExchangeInfo();
    public List<ActivityRankData> ActivityRankdataList = new List<ActivityRankData>();
    public List<ActivityBattleRankingInfo> MyActivityBattleRankingInfos = new List<ActivityBattleRankingInfo>();
    public ResponsePvpInfo PvpInfo;
    /// <summary>The PvP score before the last PvP battle.</summary>
    public int LastRank;
    public List<unitDespatch> DespatchInfo = new List<unitDespatch>();
    public int DespatchReCount;
    public int DespatchSkipCount;
    #endregion

    #region Characters
    public unitCharacter FindCharacter(int inCharacterId)
    {
        return Characters.Find(x => x.DataID == inCharacterId);
    }

    public bool CheckCharacter(int inCharacterId)
    {
        return FindCharacter(inCharacterId) != null;
    }

    /// <summary>True when the player has every character of the list.</summary>
    public bool CheckCharacter(List<int> inCharacterIds)
    {
        return inCharacterIds.TrueForAll(CheckCharacter);
    }

    /// <summary>The level of each character of the list, 0 for one not owned.</summary>
    public List<int> GetCharacterLevel(List<int> inCharacterIds)
    {
        return inCharacterIds.ConvertAll(x => { unitCharacter c = FindCharacter(x); return c == null ? 0 : c.Level; });
    }

    public bool IsNewCharacter(int inCharacterId)
    {
        return NewCharacters.Contains(inCharacterId);
    }

    public void RemoveNewCharacter(int inCharacterId)
    {
        NewCharacters.Remove(inCharacterId);
    }

    public void ClearNewCharacter()
    {
        NewCharacters.Clear();
    }

    /// <summary>True when a fragment can summon or train a character.</summary>
    public bool CharacterFragmentUseable
    {
        get { return CharacterFragments.Exists(x => x.Useable); }
    }

    /// <summary>
    /// Replaces the saved character with the server's, as a new object (one held from before, such
    /// as a training's origin, keeps the old values); a new one is added.
    /// </summary>
    public unitCharacter UpdateCharacter(CharacterData inData)
    {
        if (inData == null)
            return null;
        unitCharacter character = FindCharacter(inData.character_id);
        if (character == null)
        {
            character = new unitCharacter();
            character.SetData(inData);
            Characters.Add(character);
            if (!NewCharacters.Contains(character.DataID))
                NewCharacters.Add(character.DataID);
        }
        else
        {
            unitCharacter updated = character.Clone();
            updated.CosplayId = character.CosplayId;
            updated.SetData(inData);
            Characters[Characters.IndexOf(character)] = updated;
            character = updated;
        }
        return character;
    }

    event Action<int> OnCharacterChangeSkin;

    public void RegiesterChangeSkinEvent(Action<int> inListener)
    {
        OnCharacterChangeSkin += inListener;
    }

    public void UnRegisterChangeSkinEvent(Action<int> inListener)
    {
        OnCharacterChangeSkin -= inListener;
    }

    /// <summary>Dresses the character in the cosplay and tells the listeners its id.</summary>
    public void CharacterChangeSkin(RequestMakeUpData inData)
    {
        unitCharacter character = FindCharacter(inData.character_id);
        if (character == null)
            return;
        character.CosplayId = inData.cosplay_id;
        if (OnCharacterChangeSkin != null)
            OnCharacterChangeSkin(inData.character_id);
    }

    public bool HaveCosplay(int inCosplayId)
    {
        return Cosplays.Contains(inCosplayId);
    }
    #endregion

    #region Equipment, items, materials, tickets
    public unitEquip FindEquip(string inUUID)
    {
        return Equips.Find(x => x.UUID == inUUID);
    }

    /// <summary>Sorts Equips by the sort kind of the equipment list (SortHelper).</summary>
    public void SortEquip(int inSortKind)
    {
        Equips.Sort((a, b) =>
        {
            int result = inSortKind == 1 ? b.Star.CompareTo(a.Star) : b.Level.CompareTo(a.Level);
            if (result == 0)
                result = a.DataID.CompareTo(b.DataID);
            return result;
        });
    }

    public unitItem FindItem(int inDataId)
    {
        return Items.Find(x => x.DataID == inDataId);
    }

    public unitMaterial FindMaterial(int inDataId)
    {
        return Materials.Find(x => x.DataID == inDataId);
    }

    /// <summary>How many of a material the player holds (0 when none).</summary>
    public int FindMaterialCount(int inDataId)
    {
        unitMaterial material = FindMaterial(inDataId);
        return material == null ? 0 : material.Count;
    }

    public unitShopItem FindShopItem(string inUUID)
    {
        return ShopItems.Find(x => x.UUID == inUUID);
    }

    public unitTicket FindTicket(int inTicketId)
    {
        return Tickets.Find(x => x.ticket_id == inTicketId);
    }

    public int GetTicketCount(int inTicketId)
    {
        unitTicket ticket = FindTicket(inTicketId);
        return ticket == null ? 0 : ticket.Count;
    }

    /// <summary>Replaces the saved ticket with the server's; a new one is added.</summary>
    public unitTicket UpdateTicket(TicketData inData)
    {
        if (inData == null)
            return null;
        unitTicket ticket = FindTicket(inData.ticket_id);
        if (ticket == null)
        {
            ticket = new unitTicket();
            Tickets.Add(ticket);
        }
        ticket.SetData(inData);
        return ticket;
    }

    public void UpdateTickets(List<TicketData> inDatas)
    {
        if (inDatas == null)
            return;
        foreach (TicketData data in inDatas)
            UpdateTicket(data);
    }
    #endregion

    #region Rewards and costs
    /// <summary>Sets a value of the player (coins, crystals...) to the server's total.</summary>
    void SetPlayerValue(E_OwnerKind inKind, int inValue)
    {
        switch (inKind)
        {
            case E_OwnerKind.Coin: PlayerCoin = inValue; break;
            case E_OwnerKind.Crystal: PlayerCrystal = inValue; break;
            case E_OwnerKind.CreativePoint: PlayerCreative = inValue; break;
            case E_OwnerKind.FriendCoin: FriendCoin = inValue; break;
            case E_OwnerKind.Biscuit: PlayerBiscuit = inValue; break;
        }
    }

    /// <summary>
    /// Adds what a reply gives: each block holds the new state of what changed (counts are
    /// totals), and "player" the new totals of the player's values. Returns the same reward.
    /// </summary>
    public RewardData UpdateReward(RewardData inReward, LogParam inLog = null)
    {
        if (inReward == null)
            return null;
        if (inReward.equips != null)
        {
            foreach (EquipData data in inReward.equips)
            {
                unitEquip equip = FindEquip(data.equip_uuid);
                if (equip == null)
                {
                    equip = new unitEquip();
                    Equips.Add(equip);
                }
                equip.SetData(data);
            }
        }
        if (inReward.items != null)
        {
            foreach (ItemData data in inReward.items)
            {
                unitItem item = FindItem(data.item_id);
                if (item == null)
                {
                    item = new unitItem();
                    Items.Add(item);
                }
                item.SetData(data);
            }
        }
        if (inReward.materials != null)
        {
            foreach (MaterialData data in inReward.materials)
            {
                unitMaterial material = FindMaterial(data.material_id);
                if (material == null)
                {
                    material = new unitMaterial();
                    Materials.Add(material);
                }
                material.SetData(data);
            }
        }
        if (inReward.shopitems != null)
        {
            foreach (ShopItemData data in inReward.shopitems)
            {
                unitShopItem shopItem = FindShopItem(data.shopitem_uuid);
                if (shopItem == null)
                {
                    shopItem = new unitShopItem();
                    ShopItems.Add(shopItem);
                }
                shopItem.SetData(data);
            }
        }
        if (inReward.characters != null)
        {
            foreach (CharacterData data in inReward.characters)
                UpdateCharacter(data);
            RenewCharacterFragment();
        }
        if (inReward.characters_exp != null)
        {
            foreach (CharacterExpData data in inReward.characters_exp)
            {
                unitCharacter character = FindCharacter(data.character_id);
                if (character == null)
                    continue;
                character.Level = data.character_level;
                character.Exp = data.character_exp;
                character.TotalExp = data.character_allexp;
            }
        }
        if (inReward.character_fragment != null)
        {
            foreach (CharacterFragmentData data in inReward.character_fragment)
                UpdateCharacterFragment(data.character_id, data.character_count);
        }
        if (inReward.mix != null)
        {
            foreach (MixData data in inReward.mix)
                ManagerSave.Flags.SetMixData(data);
        }
        UpdateTickets(inReward.ticket);
        if (inReward.cosplay != null)
        {
            foreach (CosplayData data in inReward.cosplay)
            {
                if (!Cosplays.Contains(data.id))
                    Cosplays.Add(data.id);
            }
        }
        if (inReward.decorations != null)
        {
            foreach (DecorationData data in inReward.decorations)
            {
                if (!Decorations.Contains(data.id))
                    Decorations.Add(data.id);
            }
        }
        foreach (PlayerValue value in inReward.GetPlayerValues())
            SetPlayerValue(value.Kind, value.Value);
        LogEvent(inLog);
        return inReward;
    }

    /// <summary>Reports what the player got or spent to the analytics.</summary>
    static void LogEvent(LogParam inLog)
    {
        if (inLog != null)
            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(inLog.Event, inLog.Action, inLog.Label, inLog.Value);
    }

    /// <summary>The same for a reward still in JSON form; null when there is none.</summary>
    public RewardData UpdateReward(JSONObject inRewardJson, LogParam inLog = null)
    {
        if (inRewardJson == null || inRewardJson.IsNull)
            return null;
        return UpdateReward(RewardData.JsonToRewardData(inRewardJson), inLog);
    }

    public void UpdateCost(CostData inCost)
    {
        if (inCost == null)
            return;
        foreach (PlayerValue value in inCost.GetPlayerValues())
            SetPlayerValue(value.Kind, value.Value);
    }

    /// <summary>Applies the fields of a reply that carry the player's values.</summary>
    public void UpdatePlayerValues(JSONObject inJson)
    {
        if (inJson == null)
            return;
        if (inJson.HasField("coin")) PlayerCoin = inJson.GetIntValue("coin");
        if (inJson.HasField("crystal")) PlayerCrystal = inJson.GetIntValue("crystal");
        if (inJson.HasField("buy_crystal")) RealCrystal = inJson.GetIntValue("buy_crystal");
        if (inJson.HasField("cp")) PlayerCreative = inJson.GetIntValue("cp");
        if (inJson.HasField("friend_coin")) FriendCoin = inJson.GetIntValue("friend_coin");
        if (inJson.HasField("biscuit")) PlayerBiscuit = inJson.GetIntValue("biscuit");
    }

    /// <summary>
    /// Applies what a reply took: surplusNum is what is left; none left removes the entry.
    /// </summary>
    public void UpdateDestroys(List<DestroyData> inDestroys, LogParam inLog = null)
    {
        if (inDestroys == null)
            return;
        foreach (DestroyData data in inDestroys)
        {
            switch (data.OwnerKind)
            {
                case E_OwnerKind.Equip:
                    Equips.RemoveAll(x => x.UUID == data.uuid);
                    break;
                case E_OwnerKind.Character:
                    Characters.RemoveAll(x => x.DataID == data.id);
                    break;
                case E_OwnerKind.CharacterFragment:
                    UpdateCharacterFragment(data.id, data.surplusNum);
                    break;
                case E_OwnerKind.Ticket:
                    unitTicket ticket = FindTicket(data.id);
                    if (ticket != null)
                        ticket.ticket_count = data.surplusNum;
                    break;
                default:
                    NetworkUpdate.TakeUpdate(new Take { kind = data.kind, id = data.id, uuid = data.uuid, surplusNum = data.surplusNum });
                    break;
            }
        }
        LogEvent(inLog);
    }

    void UpdateCharacterFragment(int inCharacterId, int inCount)
    {
        CharacterFragmentData fragment = CharacterFragments.Find(x => x.character_id == inCharacterId);
        if (fragment == null)
        {
            fragment = new CharacterFragmentData { character_id = inCharacterId };
            CharacterFragments.Add(fragment);
        }
        fragment.character_count = inCount;
        RenewCharacterFragment();
    }

    /// <summary>Tells an open character screen that the fragments or characters changed: its fragment page and tab hint.</summary>
    static void RenewCharacterFragment()
    {
        CharacterInfoPanel panel = UGui.CanvasControl.Instance == null ? null : UGui.CanvasControl.Instance.FindPanel<CharacterInfoPanel>();
        if (panel == null)
            return;
        panel.OnRenewCharacterFragment();
        panel.FragmentPage.OnRenewFragment();
    }
    #endregion

    #region Shop
    /// <summary>Replaces the purchase record of the product.</summary>
    public void UpdateShopRecord(ShopRecord inRecord)
    {
        if (inRecord == null)
            return;
        ShopRecords.RemoveAll(x => x.id == inRecord.id);
        ShopRecords.Add(inRecord);
    }

    /// <summary>The product's purchase record while it still counts; null once its time is past.</summary>
    public ShopRecord GetValidShopRecord(int inProductId)
    {
        return ShopRecords.Find(x => x.id == inProductId && x.GetRefreshTime() > Util.DateTimeHelper.DateTimeNow);
    }
    #endregion

    #region Pet interaction
    public void UpdateWalkCount(int inCount) { InteractiveData.WalkCount = inCount; }
    public void UpdateFeedCount(int inCount) { InteractiveData.FeedCount = inCount; }
    public void UpdateAwardCount(int inCount) { InteractiveData.AwardCount = inCount; }
    #endregion

    #region Friends
    List<FriendInfoData> PlayerFriends = new List<FriendInfoData>();
    List<FriendInfoData> InviteFriends = new List<FriendInfoData>();
    List<FriendInfoData> SearchFriends = new List<FriendInfoData>();
    /// <summary>How many friends the player can have.</summary>
    public int FriendSlot;
    /// <summary>How many friends the player has (counted again by RenewFriendSlot).</summary>
    public int PlayerFriendsAmount;
    /// <summary>Friends deleted today, and when (ms since 1970, as text) the count starts again.</summary>
    public int PlayerFriendsDeleteCount;
    public string PlayerFriendsDelRefTime = "0";
    /// <summary>When (ms since 1970, as text) the daily gifts to friends start again.</summary>
    public string PlayerFriendsGiftRefTime = "0";

    public int InviteFriendsAmount { get { return InviteFriends.Count; } }

    public FriendInfoData GetFriend(string inPlayerId)
    {
        return PlayerFriends.Find(x => x.PlayerID == inPlayerId);
    }

    public bool IsFriend(string inPlayerId)
    {
        return GetFriend(inPlayerId) != null;
    }

    /// <summary>The list of the friend page (FriendInfoPanel.eFriendInfoPage); my friends by default.</summary>
    public List<FriendInfoData> GetPlayerFriends(int inPage = (int)FriendInfoPanel.eFriendInfoPage.MyFriend)
    {
        switch ((FriendInfoPanel.eFriendInfoPage)inPage)
        {
            case FriendInfoPanel.eFriendInfoPage.NoticeFriend: return InviteFriends;
            case FriendInfoPanel.eFriendInfoPage.SearchFriend: return SearchFriends;
            default: return PlayerFriends;
        }
    }

    /// <summary>Adds the friends not held yet.</summary>
    public void SetPlayerFriends(List<FriendInfoData> inFriends)
    {
        foreach (FriendInfoData friend in inFriends)
        {
            if (GetFriend(friend.PlayerID) == null)
                PlayerFriends.Add(friend);
        }
        RenewFriendSlot();
    }

    public void RemovePlayerFriend(string inPlayerId)
    {
        PlayerFriends.RemoveAll(x => x.PlayerID == inPlayerId);
    }

    /// <summary>
    /// A friend who has just lent help in a battle is taken off the local list the helper is picked
    /// from (GetPlayerFriends); the friend count stays, and the next friend list from the server
    /// (SetPlayerFriends) brings the friend back.
    /// </summary>
    public void RemoveReinforcementFriend(string inPlayerId)
    {
        RemovePlayerFriend(inPlayerId);
    }

    /// <summary>An accepted invite becomes a friend.</summary>
    public void GetAddFriend(FriendInfoData inFriend)
    {
        if (GetFriend(inFriend.PlayerID) == null)
        {
            inFriend.IsFriend = 1;
            PlayerFriends.Add(inFriend);
        }
    }

    public void RenewFriendSlot()
    {
        PlayerFriendsAmount = PlayerFriends.Count;
    }

    public void SetInviteFriends(List<FriendInfoData> inFriends)
    {
        InviteFriends = new List<FriendInfoData>(inFriends);
    }

    /// <summary>Removes the invite and returns it; null when there is none from that player.</summary>
    public FriendInfoData RemoveInviteFriend(string inPlayerId)
    {
        FriendInfoData invite = InviteFriends.Find(x => x.PlayerID == inPlayerId);
        if (invite != null)
            InviteFriends.Remove(invite);
        return invite;
    }

    public List<FriendInfoData> PickInviteFriends()
    {
        return new List<FriendInfoData>(InviteFriends);
    }

    public void SetSearchFriends(List<FriendInfoData> inFriends)
    {
        SearchFriends = new List<FriendInfoData>(inFriends);
    }

    /// <summary>The search results from the index on.</summary>
    public List<FriendInfoData> GetSearchFriends(int inStart)
    {
        if (inStart <= 0)
            return SearchFriends;
        return inStart >= SearchFriends.Count ? new List<FriendInfoData>() : SearchFriends.GetRange(inStart, SearchFriends.Count - inStart);
    }

    public FriendInfoData GetSearchFriend(string inPlayerId)
    {
        return SearchFriends.Find(x => x.PlayerID == inPlayerId);
    }

    public void GetAddSearchFriend(FriendInfoData inFriend)
    {
        if (GetSearchFriend(inFriend.PlayerID) == null)
            SearchFriends.Add(inFriend);
    }

    /// <summary>Moves the searched player to the end of the results (after an invite is sent).</summary>
    public void MoveLstSearchFriend(string inPlayerId)
    {
        FriendInfoData friend = GetSearchFriend(inPlayerId);
        if (friend == null)
            return;
        SearchFriends.Remove(friend);
        SearchFriends.Add(friend);
    }
    #endregion

    #region Despatch
    /// <summary>The despatches of a reply's "list" (one object per despatch).</summary>
    public void SetDespatchInfo(JSONObject inList)
    {
        List<unitDespatch> despatches = new List<unitDespatch>();
        for (int i = 0; inList != null && i < inList.Count; i++)
        {
            unitDespatch despatch = new unitDespatch();
            despatch.SetData(inList[i]);
            despatches.Add(despatch);
        }
        SetDespatchInfo(despatches);
    }

    public void SetDespatchInfo(List<unitDespatch> inDespatches)
    {
        DespatchInfo = inDespatches;
    }

    public bool IsDespatching(int inCharacterId)
    {
        return DespatchInfo.Exists(x => x.Pets.Contains(inCharacterId));
    }
    #endregion

    #region Recruit, ranking
    public void SetRecruitInfo(RecruitInfo inRecruit)
    {
        if (inRecruit != null)
            MyRecruit = inRecruit;
    }

    public void SetRankingInfo(int inRankId, int inScore, int inRank)
    {
        ActivityBattleRankingInfo info = MyActivityBattleRankingInfos.Find(x => x.ActivityBattleRankID == inRankId);
        if (info == null)
        {
            info = new ActivityBattleRankingInfo { ActivityBattleRankID = inRankId };
            MyActivityBattleRankingInfos.Add(info);
        }
        info.ActivityBattleScore = inScore;
        info.ActivityBattleRank = inRank;
    }

    /// <summary>Replaces the ranking list of the activity.</summary>
    public void SetRankingData(int inRankId, JSONObject inJson)
    {
        ActivityRankdataList.RemoveAll(x => x.rank_id == inRankId);
        ActivityRankData data = new ActivityRankData { rank_id = inRankId };
        data.SetData(inJson);
        ActivityRankdataList.Add(data);
    }

    /// <summary>Adds a further page to the ranking list of the activity.</summary>
    public void UpdataRankingData(int inRankId, JSONObject inJson)
    {
        ActivityRankData data = ActivityRankdataList.Find(x => x.rank_id == inRankId);
        if (data == null)
            SetRankingData(inRankId, inJson);
        else
            data.Updata(inJson);
    }
    #endregion

    #region Map event lotteries
    public bool EventLotteryForceUpdate;
    /// <summary>When the map lotteries are given again.</summary>
    public DateTime EventLotteryTime;
    /// <summary>The maps (scenery ids) that hold lotteries.</summary>
    public List<string> EventLotteryScenes = new List<string>();
    public List<EventLotteryInfo> EventLotteries = new List<EventLotteryInfo>();

    public bool LotteryNeedUpdate
    {
        get { return EventLotteryForceUpdate || Util.DateTimeHelper.DateTimeNow >= EventLotteryTime; }
    }

    public int LotteryUpdateSeconds
    {
        get { return Math.Max(0, (int)(EventLotteryTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds); }
    }

    /// <summary>The lotteries of the map (scenery id); null when it has none.</summary>
    public EventLotteryInfo GetEventLotteryInfo(string inMapId)
    {
        return EventLotteries.Find(x => x.MapId == inMapId);
    }

    public void SetMapEventLottery(int inMapId, int inUsed, int inChance)
    {
        string mapId = inMapId.ToString();
        EventLotteryInfo info = GetEventLotteryInfo(mapId);
        if (info == null)
        {
            info = new EventLotteryInfo { MapId = mapId };
            EventLotteries.Add(info);
        }
        info.CurrentGotEventLottery = inUsed;
        info.MaxEventLottery = inChance;
        if (inChance > 0 && !EventLotteryScenes.Contains(mapId))
            EventLotteryScenes.Add(mapId);
    }

    /// <summary>"map_info": {id, used, chance} per map.</summary>
    public void UpdateMapInfo(JSONObject inMapInfo)
    {
        EventLotteries.Clear();
        EventLotteryScenes.Clear();
        for (int i = 0; inMapInfo != null && i < inMapInfo.Count; i++)
            SetMapEventLottery(inMapInfo[i].GetIntValue("id"), inMapInfo[i].GetIntValue("used"), inMapInfo[i].GetIntValue("chance"));
    }

    public int GetCurrentEventLotteryCount(string inSceneryName)
    {
        EventLotteryInfo info = GetEventLotteryInfo(inSceneryName);
        return info == null ? 0 : info.CurrentGotEventLottery;
    }

    public int GetMaxEventLotteryCount(string inSceneryName)
    {
        EventLotteryInfo info = GetEventLotteryInfo(inSceneryName);
        return info == null ? 0 : info.MaxEventLottery;
    }
    #endregion

    #region Story battles
    /// <summary>
    /// The sweeps left. Once the sweep time has passed with none left, they are back to the
    /// FastClearance parameter.
    /// </summary>
    public int GetBattleSweepCount()
    {
        if (BattleSweepCount <= 0 && Util.DateTimeHelper.GetLeftSeconds(BattleSweepTime) <= 0)
        {
            BattleSweepCount = (int)ManagerData.GameData.Parameter["FastClearance"];
        }
        return BattleSweepCount;
    }

    /// <summary>Whether the NewStarReward row was claimed at the difficulty.</summary>
    public bool IsBattleRewarded(int inRewardId, eBattleDifficulty inType)
    {
        int index = (int)inType;
        return index < NewStarRewards.Count && NewStarRewards[index].Contains(inRewardId);
    }

    /// <summary>Records the NewStarReward row as claimed at difficulty inType.</summary>
    public void UpdateNewStarReward(int inRewardId, int inType)
    {
        while (NewStarRewards.Count <= inType)
        {
            NewStarRewards.Add(new List<int>());
        }
        if (!NewStarRewards[inType].Contains(inRewardId))
        {
            NewStarRewards[inType].Add(inRewardId);
        }
    }
    #endregion

    #region Marks kept on this device
    // What the player marked as new or favourite is kept in PlayerPrefs per player
    // ("<list>_<PlayerID>"); sign-in loads it after the save (ManagerSignIn.LoadPlayerPrefs).
    public List<string> NewEquips = new List<string>();
    public List<int> NewItems = new List<int>();
    public List<int> NewMaterials = new List<int>();
    public List<string> NewShopItems = new List<string>();
    public List<string> FavoriteEquips = new List<string>();
    public List<int> FavoriteItems = new List<int>();
    public List<int> FavoriteMixes = new List<int>();

    public void LoadNewEquips() { NewEquips = LoadPrefList<string>("NewEquips"); }
    public void SaveNewEquips() { SavePrefList("NewEquips", NewEquips); }
    /// <summary>Marks an equipment as new (shown with the new mark until seen).</summary>
    public void SetNewEquip(string inUUID) { if (!NewEquips.Contains(inUUID)) NewEquips.Add(inUUID); }
    public void LoadNewItems() { NewItems = LoadPrefList<int>("NewItems"); }
    public void LoadNewMaterials() { NewMaterials = LoadPrefList<int>("NewMaterials"); }
    public void LoadNewShopItems() { NewShopItems = LoadPrefList<string>("NewShopItems"); }
    public void LoadNewCharacter() { NewCharacters = LoadPrefList<int>("NewCharacters"); }
    public void LoadFavoriteCharacter() { FavoriteCharacters = LoadPrefList<int>("FavoriteCharacters"); }
    public void LoadFavoriteEquip() { FavoriteEquips = LoadPrefList<string>("FavoriteEquips"); }
    public void LoadFavoriteItem() { FavoriteItems = LoadPrefList<int>("FavoriteItems"); }
    public void LoadFavoriteMix() { FavoriteMixes = LoadPrefList<int>("FavoriteMixes"); }

    List<T> LoadPrefList<T>(string inName)
    {
        string text = PlayerPrefs.GetString(inName + "_" + PlayerID, string.Empty);
        ListData<T> data = string.IsNullOrEmpty(text) ? null : JsonUtility.FromJson<ListData<T>>(text);
        return data != null && data.Datas != null ? data.Datas : new List<T>();
    }

    void SavePrefList<T>(string inName, List<T> inList)
    {
        PlayerPrefs.SetString(inName + "_" + PlayerID, JsonUtility.ToJson(new ListData<T> { Datas = inList }));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Forgets the tutorial progress kept on this device, when another player signs in on it.
    /// </summary>
    public void ClearTutorialPlayerPrefs()
    {
        foreach (E_TutorialFlag flag in Enum.GetValues(typeof(E_TutorialFlag)))
            PlayerPrefs.DeleteKey(TutorialManager.GetTutorialKey(flag));
        PlayerPrefs.Save();
    }
    #endregion

    /// <summary>The count of a notify tip (a function name from the server, e.g. "friend_ask").</summary>
    public void SetNotifyTipInfo(string inFunctionName, int inCount)
    {
        NotifyTip tip = NotifyTips.Find(x => x.FunctionName == inFunctionName);
        if (tip == null)
        {
            tip = new NotifyTip { FunctionName = inFunctionName };
            NotifyTips.Add(tip);
        }
        tip.Count = inCount;
    }

    #region Nested types
    /// <summary>The tutorial progress that is saved on the server.</summary>
    public class TutorialInfo
    {
        /// <summary>The finished tutorials, one bit (1 &lt;&lt; E_TutorialFlag) each; saved as "main" by revision/teaching.</summary>
        public int TutorialFlags;

        public void SetFlag(E_TutorialFlag inFlag, bool inFinished)
        {
            if (inFinished)
                TutorialFlags |= 1 << (int)inFlag;
            else
                TutorialFlags &= ~(1 << (int)inFlag);
        }
    }

    public class NotifyTip
    {
        public string FunctionName = string.Empty;
        public int Count;
    }

    /// <summary>The player's own place and score in an activity ranking.</summary>
    public class ActivityBattleRankingInfo
    {
        public int ActivityBattleRankID;
        public int ActivityBattleRank;
        public int ActivityBattleScore;
    }

    /// <summary>The lotteries of one map: how many were got of how many there are.</summary>
    public class EventLotteryInfo
    {
        public string MapId = string.Empty;
        public int CurrentGotEventLottery;
        public int MaxEventLottery;
    }

    /// <summary>The buffs of the player; the toy buffs are kept per toy place.</summary>
    public class BuffInfo
    {
        public List<BuffData> Datas = new List<BuffData>();
        public Dictionary<int, BuffData> ToyBuffs = new Dictionary<int, BuffData>();

        public BuffData GetToyBuff(int inIndex)
        {
            BuffData buff;
            return ToyBuffs.TryGetValue(inIndex, out buff) ? buff : null;
        }

        /// <summary>A null buff empties the toy place.</summary>
        public void SetToyBuff(int inIndex, BuffData inBuff)
        {
            if (inBuff == null)
                ToyBuffs.Remove(inIndex);
            else
                ToyBuffs[inIndex] = inBuff;
        }

        public void Remove(int inKind, int inType)
        {
            Datas.RemoveAll(x => x.buff_kind == inKind && x.buff_type == inType);
        }

        /// <summary>How many toys have finished and wait to be collected.</summary>
        public int ToyFinishCount
        {
            get
            {
                int count = 0;
                foreach (BuffData buff in ToyBuffs.Values)
                {
                    if (buff.ToyStatus == E_ToyStatus.Getting)
                        count++;
                }
                return count;
            }
        }
    }
    #endregion
}
