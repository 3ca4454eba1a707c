/*
 * Defines the album team record and the per-tier stat bonus it grants. A baseAlbumTeam lists team
 * character ids, gifts and ordered TeamAbility tiers. Its CheckCharacter overloads test membership
 * or presence against different sources, and its ability methods sum tiers by reached level or by
 * index. TeamAbility carries a level limit plus HP, attack and defence, formats them for display
 * and adds stats with +.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 聯結專用的結構
/// </summary>
[System.Serializable]
public struct baseAlbumTeam
{
    public const string LocalizeKeyTitle = "{0}_Title";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeTitle;
    public baseLocalMessage LocalizeDescription;

    //***************************************
    public bool Enable;
    public int ID;

    public List<int> TeamList;
    public List<baseGift> GiftList;
    public List<TeamAbility> AbilityList;

    //---------------------
    public string KeyTitle { get { return string.Format(LocalizeKeyTitle, ID); } }
    /// <summary>
    /// KeyTitle above only builds a key, so ID 12 gives "12_Title"; Title instead reads the message
    /// held in LocalizeTitle.
    /// </summary>
    public string Title { get { return LocalizeTitle.GetMessage(); } }
    //---------------------
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription.GetMessage(); } }

    /// <summary>
    /// A default struct has null lists and Enable false, so Init must run before the lists are
    /// used. Copies of the struct share the same List instances.
    /// </summary>
    public void Init()
    {
        Enable = true;
        TeamList = new List<int>();
        GiftList = new List<baseGift>();
        AbilityList = new List<TeamAbility>();
        LocalizeTitle = new baseLocalMessage();
        LocalizeDescription = new baseLocalMessage();
    }

    public bool CheckCharacter()
    {
        return ManagerSave.Player.CheckCharacter(TeamList);
    }

    public bool CheckCharacter(int inCharacterId)
    {
        // Tests only that the id is listed, not that the player has the character.
        return TeamList.Exists(x => x == inCharacterId);
    }

    public bool CheckCharacter(List<int> inCharacterId)
    {
        // Returns true when every team id is in inCharacterId, and an empty team passes.
        for (int i = 0; i < TeamList.Count; ++i)
        {
            if (false == inCharacterId.Contains(TeamList[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckCharacter(ZalviMex.BondingCheckData inCheckData)
    {
        for (int i = 0; i < TeamList.Count; ++i)
        {
            if (false == inCheckData.Exist(TeamList[i]))
            {
                return false;
            }
        }
        return true;
    }

    public TeamAbility GetVaildAbility()
    {
        TeamAbility vaildAbility = new TeamAbility();
        // Tiers are taken in order, and summing stops at the first tier that some team level
        // fails, so later tiers never count. For example, levels [12, 25] with limits 10, 20 and
        // 30 add only the first tier.
        List<int> allLevel = ManagerSave.Player.GetCharacterLevel(TeamList);
        for (int i = 0; i < AbilityList.Count; ++i)
        {
            TeamAbility itsAbility = AbilityList[i];
            if (itsAbility.CheckLvLimitByLevel(allLevel) == false)
            {
                break;
            }
            vaildAbility += itsAbility;
        }
        return vaildAbility;
    }

    public TeamAbility GetAbilityByIndex(int inAbilityIdx)
    {
        TeamAbility ability = new TeamAbility();
        for (int i = 0; i < AbilityList.Count; ++i)
        {
            // Adds tiers 0 through inAbilityIdx inclusive. A negative index gives zero stats, and
            // an index past the end sums all tiers.
            if (i > inAbilityIdx)
            {
                break;
            }
            ability += AbilityList[i];
        }
        return ability;
    }
}

[System.Serializable]
public struct TeamAbility
{
    public const string MsgKeyDisplay = "ComboAbilityUI_Display";
    public const string MsgKeyLv0 = "ComboAbilityUI_Lv0";
    public const string MsgKeyLabelLv = "ComboAbilityUI_LabelLv";
    public const string MsgKeyHP = "ComboAbilityUI_HP";
    public const string MsgKeyATK = "ComboAbilityUI_ATK";
    public const string MsgKeyDEF = "ComboAbilityUI_DEF";
    public const string IntervalString = " ";

    public int LvLimit;
    public int Hp;
    public int Attack;
    public int Defence;

    public TeamAbility(int inHp, int inAtk, int inDef)
    {
        LvLimit = 0;
        Hp = inHp;
        Attack = inAtk;
        Defence = inDef;
    }

    public string Display
    {
        get
        {
            // The level label uses MsgKeyLabelLv formatted with LvLimit when LvLimit is above 0,
            // and MsgKeyLv0 otherwise.
            string lvLimitDisplay = string.Format(LocalizeManager.Instance.GetMessage(LvLimit > 0 ? MsgKeyLabelLv : MsgKeyLv0), LvLimit);
            string itsAbility = string.Empty;
            if (Hp > 0)
            {
                itsAbility += string.Format(LocalizeManager.Instance.GetMessage(MsgKeyHP), Hp);
            }
            // Stats of 0 or less are left out. A space is appended after the HP and ATK stages
            // whenever text exists so far, so Hp 100, Attack 0 and Defence 5 yields the HP text,
            // two spaces, then the DEF text.
            if (string.IsNullOrEmpty(itsAbility) == false)
            {
                itsAbility += IntervalString;
            }
            if (Attack > 0)
            {
                itsAbility += string.Format(LocalizeManager.Instance.GetMessage(MsgKeyATK), Attack);
            }
            if (string.IsNullOrEmpty(itsAbility) == false)
            {
                itsAbility += IntervalString;
            }
            if (Defence > 0)
            {
                itsAbility += string.Format(LocalizeManager.Instance.GetMessage(MsgKeyDEF), Defence);
            }
            return string.Format(LocalizeManager.Instance.GetMessage(MsgKeyDisplay), lvLimitDisplay, itsAbility);
        }
    }

    public bool HaveAbility { get { return Hp > 0 || Attack > 0 || Defence > 0; } }

    public bool CheckLvLimit(int inLv)
    {
        // The check is inclusive, so a level equal to LvLimit passes.
        return inLv >= LvLimit;
    }

    public bool CheckLvLimitByCharacterId(List<int> inCharId)
    {
        for (int i = 0; i < inCharId.Count; ++i)
        {
            unitCharacter itsCharacter = ManagerSave.Player.FindCharacter(inCharId[i]);
            // An id that FindCharacter does not find fails the check, and an empty id list passes.
            if (itsCharacter == null || CheckLvLimit(itsCharacter.Level) == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckLvLimitByLevel(List<int> inLevel)
    {
        // An empty level list passes.
        for (int i = 0; i < inLevel.Count; ++i)
        {
            if (CheckLvLimit(inLevel[i]) == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 加法只計算血量攻擊防禦，LvLimit不計算
    /// </summary>
    public static TeamAbility operator +(TeamAbility a1, TeamAbility a2)
    {
        return new TeamAbility(a1.Hp + a2.Hp, a1.Attack + a2.Attack, a1.Defence + a2.Defence);
    }
}
