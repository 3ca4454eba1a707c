/*
 * Wraps one character's definition (Info, looked up by ID from the game data) together with its
 * per-player state: level, experience, mood, appetite, equipped item and training. It derives
 * display and battle values from that data. An instance is filled through one of the SetData
 * overloads, from a bare ID, a CharacterData record, a JSON object or another instance, and Clone
 * uses the last of these. Stats take the Info base value plus the growth-class row for the clamped
 * level, and the PvE variants then add cosplay, equipment and album bonuses. Skill lists are
 * rebuilt from talent, extra-skill and training data on every read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;

/// <summary>
/// character related class
/// </summary>
public class unitCharacter
{
    /// <summary>
    /// Mood bands: a MoodValue up to 10 is Bad, 11 through 20 is Ordinary, and anything above 20 is
    /// Great. Mood and GetMoodRank both read these limits.
    /// </summary>
    public const int MoodWorseMax = 10;
    public const int MoodOrdinaryMax = 20;
    public const int MoodGreat = 21;
    #region field
    public baseCharacter Info = new baseCharacter();
    public int Level;
    public int Exp;
    /// <summary>
    /// 目前升到現在等級總共累計的經驗值(等級越高就越多)
    /// </summary>
    public int TotalExp;
    /// <summary>
    /// Unique ID of the equipped item in the player's save. Empty means nothing is equipped, and
    /// every equipment-dependent member tests this before touching Equip.
    /// </summary>
    public string EquipUUID;
    public DateTime CreateTime;
    public string CustomName;
    public bool IsLeader;
    public int MoodValue;
    public int AppetiteValue;
    public int CosplayId;
    public TrainingData Training = new TrainingData();
    #endregion
    #region constructor
    public unitCharacter()
    {

    }
    #endregion
    #region 接口复制工具方法
    public unitCharacter Clone()
    {
        unitCharacter character = new unitCharacter();
        character.SetData(this);
        return character;
    }
    #endregion
    #region properties
    public eCharacterSize MySize
    {
        get { return Info.Size; }
    }

    /// <summary>
    /// Splits MoodValue into a position within its band and that band's size, for gauges. MoodValue
    /// 7 gives 7 of 10 and 15 gives 5 of 10. 25 gives 5 of 1, because the Great band reports a
    /// maximum of 1 and the remainder is not capped.
    /// </summary>
    public void GetMoodRank(out int outRankValue, out int outRankMax)
    {
        if (MoodValue <= MoodWorseMax)
        {
            outRankValue = MoodValue;
            outRankMax = MoodWorseMax;
        }
        else if (MoodValue <= MoodOrdinaryMax)
        {
            outRankValue = MoodValue - MoodWorseMax;
            outRankMax = MoodWorseMax;
        }
        else
        {
            outRankValue = MoodValue - MoodOrdinaryMax;
            outRankMax = 1;
        }
    }

    public ECharMood Mood
    {
        get
        {
            return MoodValue <= MoodWorseMax ? ECharMood.Bad : MoodValue <= MoodOrdinaryMax ? ECharMood.Ordinary : ECharMood.Great;
        }
    }

    public ECharAppetite Appetite
    {
        get
        {
            // Any AppetiteValue of zero or below, negatives included, counts as Hungry.
            return AppetiteValue <= 0 ? ECharAppetite.Hungry : ECharAppetite.Full;
        }
    }

    public eCreatureType CreatureType { get { return Info.CreatureType; } }
    public eSexType SexType { get { return Info.SexType; } }
    public int FragmentCount
    {
        get
        {
            // Finds the player's fragment record for this character's DataID; with no record the
            // count is 0.
            CharacterFragmentData data = ManagerSave.Player.CharacterFragments.Find(x => x.character_id == DataID);
            return data == null ? 0 : data.character_count;
        }
    }

    public bool AllSkillMaxMaxLevel
    {
        get
        {
            // All three training slots must have reached level 5 for this to be true.
            int allMax = 5;
            // @ 所有能升能力的角色只有三種技能
            for (int i = 0; i < 3; i++)
            {
                if (Training.GetSkillLevel(i) < allMax)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool IsMaxMaxLevel
    {
        // Compares the training max level for this character's join type with
        // TrainingData.MaxMaxLevel.
        get { return Training.GetMaxLevel(Info.JoinType) >= TrainingData.MaxMaxLevel; }
    }

    public bool IsTrainingMax
    {
        get { return AllSkillMaxMaxLevel && IsMaxMaxLevel; }
    }

    public int CurrentMaxLevel
    {
        get { return Training.GetMaxLevel(Info.JoinType); }
    }

    public int TrainingLevel
    {
        get
        {
            return 0;
        }
    }

    public bool IsAllTranningUnlock
    {
        get
        {
            List<baseSkill> skills = AllTalents;
            for (int i = 0; i < skills.Count; i++)
            {
                baseSkill skill = skills[i];
                // Talents still locked at the current Level are skipped. The first unlocked talent
                // whose training is unlocked returns true; no such talent, or no talents at all,
                // gives false.
                if (skill.LevelParam.IsLock(Level)) continue;
                if (skill.LevelParam.IsTranningUnlock(Level))
                {                    
                    return true;
                }
            }
            return false;
        }
    }

    public baseSkill NormalAtk
    {
        get
        {
            // Fixed skill ID given a level parameter of max 1, level 1, unlock 0 and position 0,
            // so it is usable from the start.
            baseSkill skill = ManagerData.GameData.GetSkill(10001);
            SkillLevelParam level = new SkillLevelParam();
            level.MaxLevel = 1;
            level.Level = 1;
            level.UnlockLevel = 0;
            level.SkillPosition = 0;
            skill.LevelParam = level;
            return skill;
        }
    }

    public baseSkill NewNormalAttack
    {
        get
        {
            baseSkill skill;
            // A NormalAttackSkill of zero or below falls back to 10001, the same choice
            // NormalAttackID makes.
            if (Info.NormalAttackSkill > 0)
            {
                skill = ManagerData.GameData.GetSkill(Info.NormalAttackSkill);
            }
            else
            {
                skill = ManagerData.GameData.GetSkill(10001);
            }
            SkillLevelParam level = new SkillLevelParam();
            level.MaxLevel = 1;
            level.Level = 1;
            level.UnlockLevel = 0;
            level.SkillPosition = 0;
            skill.LevelParam = level;
            return skill;
        }
    }

    public int NormalAttackID
    {
        get
        {
            if (Info.NormalAttackSkill > 0)
            {
                return Info.NormalAttackSkill;
            }
            return 10001;
        }
    }

    public baseSkill GetSkill(int inIndex)
    {
        // Indexes the AllTalents list, not the talent slot. Empty slots are left out of that list,
        // so with slot 0 empty, index 0 returns slot 1's skill. An index past the end returns a
        // new default baseSkill.
        List<baseSkill> skills = AllTalents;
        if (null == skills || skills.Count <= inIndex)
        {
            return new baseSkill();
        }
        return skills[inIndex];
    }

    public List<baseSkill> Talents
    {
        get
        {
            List<baseSkill> skills = AllTalents;
            // AllTalents builds a new list on each call, so this RemoveAll touches no other
            // caller's list. It drops talents still locked at the current Level.
            skills.RemoveAll(x => x.LevelParam.IsLock(Level));
            return skills;
        }
    }

    //主要給玩家使用
    public List<baseSkill> TalentsForPlayer
    {
        get
        {
            List<baseSkill> skills = AllTalents;
            skills.RemoveAll(x => x.LevelParam.IsLock(Level));
            if (null != Info.ExtraSkill)
            {
                for (int i = 0; i < Info.ExtraSkill.Count; i++)
                {
                    // An extra skill is skipped when its ID is 0, its open level is above Level,
                    // it is leader-only and this is not the leader, or game data marks it
                    // disabled. Accepted ones are appended after the talents at level 1, with
                    // SkillPosition set to their index in ExtraSkill.
                    if (Info.ExtraSkill[i].ID == 0 || Info.ExtraSkill[i].OpenLv > Level) continue;
                    if (Info.ExtraSkill[i].EnableLeader && !IsLeader) continue;
                    baseSkill skill = ManagerData.GameData.GetSkill(Info.ExtraSkill[i].ID);
                    if (skill.Enable)
                    {
                        SkillLevelParam level = new SkillLevelParam();
                        level.MaxLevel = 1;
                        level.UnlockLevel = 0;
                        level.Level = 1;
                        level.SkillPosition = i;
                        skill.LevelParam = level;
                        skills.Add(skill);
                    }
                }
            }
            return skills;
        }
    }

    public List<baseSkill> AllTalents
    {
        get
        {
            List<baseSkill> skills = new List<baseSkill>();
            // Walks talent slots 0 to 2 and skips ID 0, so the list holds 0 to 3 entries.
            // SkillPosition keeps the original slot, so UnlockLevel (from TalentLevel) and Level
            // (from training) match that slot.
            for (int i = 0; i < 3; i++)
            {
                if (Info.TalentID[i] == 0) continue;
                baseSkill skill = ManagerData.GameData.GetSkill(Info.TalentID[i]);
                skill.LevelParam = new SkillLevelParam
                {
                    MaxLevel = TrainingData.MaxMaxLevel,
                    UnlockLevel = Info.TalentLevel[i],
                    Level = Training.GetSkillLevel(i),
                    SkillPosition = i
                };
                skills.Add(skill);
            }
            return skills;
        }
    }

    public baseSkill[] TalentsAllInfo
    {
        get { return AllTalents.ToArray(); }
    }

    public eLeaderSkill LeaderSkill
    {
        get { return Info.LeaderSkill; }
    }

    public string LeaderTitle
    {
        get { return Info.LeaderTitle; }
    }

    public float[] LeaderPara
    {
        get { return Info.LeaderSkillPara; }
    }

    //@20140826 領導技能需要透過計算取出
    public E_Skill_Amount LeaderAmount
    {
        get { return Info.LeaderAmount; }
    }

    public int LeaderSKillId
    {
        get { return Info.LeaderSkillID; }
    }

    public baseSkill LeaderSkillData
    {
        get
        {
            baseSkill skill = ManagerData.GameData.GetSkill(Info.LeaderSkillID);
            SkillLevelParam level = new SkillLevelParam();
            level.MaxLevel = 1;
            level.Level = 1;
            level.UnlockLevel = 0;
            level.SkillPosition = 0;
            skill.LevelParam = level;
            return skill;
        }
    }

    public LeaderSkillData LeaderData
    {
        get
        {
            LeaderSkillData skill;
            skill = new LeaderSkillData();
            // A new LeaderSkillData is built and initialized from Info on every read.
            skill.Init(ref Info);
            return skill;

        }
    }
    #endregion
    #region public method
    /// <summary>
    /// 出怪用
    /// </summary>
    public void Character_SetInfo(int _dataID)
    {
        // Replaces Info with the game-data definition for the ID and leaves every other field as
        // it was; the SetData overloads set those afterwards.
        Info = ManagerData.GameData.GetCharacter(_dataID);
    }

    public void SetData(int inCharacterId)
    {
        this.Character_SetInfo(inCharacterId);
        // Starts a fresh character at level 1 with zero experience, no equipment, an empty name
        // and new training. MoodValue 0 reads as Bad and AppetiteValue 0 as Hungry.
        Level = 1;
        Exp = 0;
        TotalExp = 0;
        EquipUUID = string.Empty;
        MoodValue = 0;
        AppetiteValue = 0;
        CustomName = string.Empty;
        Training = new TrainingData();
    }

    /// <summary>
    /// 角色玩家用(取自玩家的武将)
    /// </summary>
    public void SetData(CharacterData inData)
    {
        // A null record leaves the instance unchanged.
        if (inData == null) return;
        Character_SetInfo(inData.character_id);
        Level = inData.character_level;
        Exp = inData.character_exp;
        TotalExp = inData.character_allexp;
        EquipUUID = inData.character_equip;
        MoodValue = inData.character_mood;
        AppetiteValue = inData.character_appetite;
        CustomName = inData.custom_name;

        Training.SetData(inData);
    }

    /// <summary>
    /// 角色玩家用(取自玩家的武将)
    /// </summary>
    public void SetData(JSONObject unitJson)
    {
        Character_SetInfo(unitJson["character_id"].IntNum);
        Level = unitJson["character_level"].IntNum;
        Exp = unitJson["character_exp"].IntNum;
        // TotalExp, createtime and custom_name are assigned only when present; otherwise the
        // instance keeps its earlier values. The id, level, exp and equip fields are read through
        // the indexer without a presence check.
        if (unitJson.HasField("character_allexp"))
        {
            TotalExp = unitJson["character_allexp"].IntNum;
        }
        EquipUUID = unitJson["character_equip"].str;
        if (unitJson.HasField("createtime"))
            CreateTime = Util.DateTimeHelper.GetDateTime(unitJson.GetStrValue("createtime"));

        MoodValue = unitJson.GetIntValue("character_mood");
        AppetiteValue = unitJson.GetIntValue("character_appetite");

        Training.SetData(unitJson);

        CosplayId = unitJson.GetIntValue("cosplay");

        if (unitJson.HasField("custom_name"))
            CustomName = unitJson["custom_name"].str;

    }

    public void SetData(unitCharacter inOther)
    {
        // IsLeader and CosplayId are not copied here, so a Clone starts with false and 0 for them.
        // Training is copied into this instance's existing TrainingData through its own SetData.
        Info = inOther.Info;
        Level = inOther.Level;
        Exp = inOther.Exp;
        TotalExp = inOther.TotalExp;
        EquipUUID = inOther.EquipUUID;
        CreateTime = inOther.CreateTime;
        MoodValue = inOther.MoodValue;
        AppetiteValue = inOther.AppetiteValue;
        Training.SetData(inOther.Training);
        CustomName = inOther.CustomName;
    }
    #endregion
    #region property for 提供显示使用的属性:以下计算方式未来有可能会变动,抽来这边计算
    public int DataID { get { return Info.ID; } }
    public string Name { get { return Info.Name; } }
    public int MaxLevel
    {
        get { return CurrentMaxLevel; }
    }
    /// <summary>
    /// Level is clamped to MaxLevel before the growth row is looked up: Level 45 with MaxLevel 40
    /// reads the row for 40. BaseHP, BaseAtk and BaseDef use the same clamp.
    /// </summary>
    public int ExpMax { get { return ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel).Exp; } }
    public int BaseHP //升级后的值
    {
        get
        {
            baseClassList list = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            //20140919 模式不進去TrainData.GetMaxHp()否則遇到不升級吃裝的魔王城模式會會破表failed
            return Info.BaseHP + list.HP;
        }
    }
    public int BaseAtk
    {
        get
        {
            baseClassList list = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            return Info.BaseAtk + list.Atk;
        }
    }
    public int BaseDef
    {
        get
        {
            baseClassList list = ManagerData.GameData.GetClass(GrowClass, Level < MaxLevel ? Level : MaxLevel);
            return Info.BaseDef + list.Def;
        }
    }
    public int BaseSpeed { get { return Info.BaseSpeed; } }

    public string ShowSpeed
    {
        get
        {
            // Speed bands: below 55 is Speed_0, 55–59 Speed_1, 60–65 Speed_2, 66–69 Speed_3 and 70
            // or more Speed_4. For example, 62 gives the localized Speed_2 message.
            if (BaseSpeed < 55)
            {
                return LocalizeManager.Instance.GetMessage("Speed_0");
            }
            else if (BaseSpeed < 60)
            {
                return LocalizeManager.Instance.GetMessage("Speed_1");
            }
            else if (BaseSpeed < 66)
            {
                return LocalizeManager.Instance.GetMessage("Speed_2");
            }
            else if (BaseSpeed < 70)
            {
                return LocalizeManager.Instance.GetMessage("Speed_3");
            }
            else
            {
                return LocalizeManager.Instance.GetMessage("Speed_4");
            }
        }
    }

    public int[] TalentsID { get { return Info.TalentID; } }
    /// <summary>@20130909 新增天賦等級</summary>
    public int[] TalentsLevel { get { return Info.TalentLevel; } }
    public int BaseAngry { get { return Info.BaseAngry; } }
    public string Icon { get { return Info.IconID; } }
    public string Picture { get { return Info.PictureID; } }
    public string ArtName { get { return Info.ArtName; } }
    public string ArtTitle { get { return Info.ArtTitle; } }
    public E_Feature Feature { get { return Info.Feature; } }
    public E_GrowClass GrowClass { get { return Info.GrowClass; } }
    public baseSpineModule Module { get { return Info.BattleMold; } }
    public E_Property Property { get { return Equip.Property; } }
    public int HP
    {
        get
        {
            // Adds the equipment's final HP only when a UUID is set and the lookup returns a
            // non-empty item. Equip is looked up again on every read.
            int value = BaseHP;
            //@20130924 在我方顯示時不使用dataid
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalHP;
            }
            return value;
        }
    }

    public int Atk
    {
        get
        {
            int value = BaseAtk;
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalAtk;
            }
            return value;
        }
    }

    public int Def
    {
        get
        {
            int value = BaseDef;
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalDef;
            }
            return value;
        }
    }
    public int Speed { get { return BaseSpeed; } }
    public int Angry { get { return BaseAngry; } }

    /// <summary>
    /// 在pve戰鬥中使用
    /// </summary>
    public int HpPlusBuff
    {
        get
        {
            // Order matters: the cosplay percentage is applied to the base value before equipment
            // and album bonuses are added, so neither of those is scaled. DefPlusBuff and
            // AtkPlusBuff follow the same order.
            int value = BaseHP;

            #region 針對cosplay
            //HP = (HP + HP*BUF的Hp加成比例)+道具加成HP。
            CosplayAbility cosplayBuffData = unitCharacterHelper.CosplayBuff(this);
            if (null != cosplayBuffData && cosplayBuffData.HpRate != 0)
            {
                value += BattleHelper.TransferValueAmount(value, cosplayBuffData.HpRate, E_Skill_Amount.Percent);
            }
            #endregion

            #region 道具
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalHP;
            }
            #endregion
            #region 遊戲內永久牌組
            // The album team bonus for this DataID is added as a flat amount.
            int iOthers = AlbumHelper.GetVaildTeamAbilityHp(DataID);
            value += iOthers;
            #endregion
            return value;
        }
    }

    /// <summary>
    /// 在pve戰鬥中使用
    /// </summary>
    public int DefPlusBuff
    {
        get
        {
            int value = BaseDef;

            #region 針對cosplay
            //防禦 = (防禦 + 防禦*BUF的防禦加成比例)+道具加成防禦。
            CosplayAbility cosplayBuffData = unitCharacterHelper.CosplayBuff(this);
            if (null != cosplayBuffData && cosplayBuffData.DefenceRate != 0)
            {
                value += BattleHelper.TransferValueAmount(value, cosplayBuffData.DefenceRate, E_Skill_Amount.Percent);
            }
            #endregion

            #region 道具
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalDef;
            }
            #endregion
            #region 遊戲內永久牌組
            int iOthers = AlbumHelper.GetVaildTeamAbilityDefence(DataID);
            value += iOthers;
            #endregion
            return value;
        }
    }

    /// <summary>
    /// 在pve戰鬥中使用
    /// </summary>
    public int AtkPlusBuff
    {
        get
        {
            int value = BaseAtk;
            #region 針對cosplay
            //Atk = (Atk + Atk*BUF的攻擊加成比例)+道具加成 Atk。
            CosplayAbility cosplayBuffData = unitCharacterHelper.CosplayBuff(this);
            if (null != cosplayBuffData && cosplayBuffData.AttackRate != 0)
            {
                value += BattleHelper.TransferValueAmount(value, cosplayBuffData.AttackRate, E_Skill_Amount.Percent);
            }
            #endregion


            #region 道具
            if (!string.IsNullOrEmpty(EquipUUID)
                && !unitEquip.IsNullOrEmpty(Equip))
            {
                value += Equip.FinalAtk;
            }
            #endregion

            #region 遊戲內永久牌組
            int iOthers = AlbumHelper.GetVaildTeamAbilityAttack(DataID);
            value += iOthers;
            #endregion

            return value;
        }
    }

    public int HitRate { get { return 100; } }

    public int EvasionRate { get { return 0; } }

    public int CriticalRate { get { return Info.BaseCritical; } }

    /// <summary>
    /// 取出所装装备，
    /// 若可额外借装的武将，也只取其借装中的克制属性
    /// </summary>
    public unitEquip Equip
    {
        get
        {
            // With no UUID this returns a fresh empty unitEquip without querying the save.
            // Otherwise it returns the player's FindEquip result, which callers still test with
            // unitEquip.IsNullOrEmpty.
            if (string.IsNullOrEmpty(EquipUUID))
                return new unitEquip();
            return ManagerSave.Player.FindEquip(EquipUUID);
        }
    }
    public bool IsEquiped
    {
        get
        {
            return !string.IsNullOrEmpty(EquipUUID) && !unitEquip.IsNullOrEmpty(Equip);
        }
    }
    public E_Mold Mold { get { return Info.Mold; } }

    /// <summary>
    /// 提供敌军使用的血量
    /// </summary>
    public int HPforEnemy(E_GrowClass _class) //敵人=>_level 指的是玩家的等級,敵人要以玩家的等級及可得知敵人的各種數值
    {
        // Uses the caller's growth class and the unclamped Level, unlike BaseHP, so enemy stats
        // follow whatever Level was set.
        baseClassList list = ManagerData.GameData.GetClass(_class, Level);
        return Info.BaseHP + list.HP;
    }

    public int AtkforEnemy(E_GrowClass _class)
    {
        baseClassList list = ManagerData.GameData.GetClass(_class, Level);
        return Info.BaseAtk + list.Atk;
    }

    public int DefforEnemy(E_GrowClass _class)
    {
        baseClassList list = ManagerData.GameData.GetClass(_class, Level);
        return Info.BaseDef + list.Def;
    }

    public List<baseSkill> TalentsForEnemy
    {
        get
        {
            List<baseSkill> skills = new List<baseSkill>();
            baseSkill skill = new baseSkill();
            for (int i = 0; i < 3; i++)
            {
                // An enemy talent counts as unlocked when its TalentLevel is at most Level, and
                // gets MaxLevel 1. Extra skills pass through the same filter as in
                // TalentsForPlayer.
                if (Info.TalentID[i] == 0)
                    continue;
                if (Info.TalentLevel[i] > Level)
                    continue;
                skill = ManagerData.GameData.GetSkill(Info.TalentID[i]);
                skill.LevelParam = new SkillLevelParam
                {
                    MaxLevel = 1,
                    UnlockLevel = Info.TalentLevel[i],
                    Level = Training.GetSkillLevel(i),
                    SkillPosition = i
                };
                skills.Add(skill);
            }
            if (null != Info.ExtraSkill)
            {
                for (int i = 0; i < Info.ExtraSkill.Count; i++)
                {
                    if (Info.ExtraSkill[i].ID == 0 || Info.ExtraSkill[i].OpenLv > Level) continue;
                    if (Info.ExtraSkill[i].EnableLeader && !IsLeader) continue;
                    skill = ManagerData.GameData.GetSkill(Info.ExtraSkill[i].ID);
                    if (skill.Enable)
                    {
                        SkillLevelParam level = new SkillLevelParam
                        {
                            MaxLevel = 1,
                            UnlockLevel = 0,
                            Level = 1,
                            SkillPosition = i
                        };
                        skill.LevelParam = level;
                        skills.Add(skill);
                    }
                }
            }
            return skills;
        }
    }
    /// <summary>
    /// 判斷是否有天賦技能在指定等級新解芳
    /// </summary>
    /// <param name="_startLv">開始等級</param>
    /// <param name="_endLv">結束等級</param>
    public bool AnyTalentUnlocked(int _startLv, int _endLv)
    {
        bool result = false;
        string isReadKey = "";
        for (int i = 0; i < 3; i++)
        {
            if (Info.TalentID[i] == 0)
                continue;
            // PlayerPrefs key per character and slot: DataID 1203, slot 1 gives "1203_1".
            isReadKey = DataID.ToString() + "_" + i.ToString();

            // Returns on the first talent whose unlock level lies in the inclusive range
            // [_startLv, _endLv] and is not yet recorded, and records it. Each call reports at
            // most one talent, and a talent is reported only once across sessions.
            if (Info.TalentLevel[i] >= _startLv && Info.TalentLevel[i] <= _endLv && !PlayerPrefs.HasKey(isReadKey))
            {
                PlayerPrefs.SetInt(isReadKey, 1);
                result = true;
                return result;
            }
        }
        return result;
    }

    public string GetRandomChatNew() //new chat system
    {
        // Unity's integer Random.Range excludes its upper bound, so the first index is 0–2 and the
        // second 0–1.
        return Info.RandomChat(UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(0, 2));
    }

    public string GetRandomChat() //依照心情跟飢餓度來區分
    {
        // The Mood and Appetite enum values, cast to int, serve as the two indices.
        return Info.RandomChat((int)Mood, (int)Appetite);
    }
    public string GetRandomBadMoodTalk()
    {
        return Info.GetConversation(UnityEngine.Random.Range(0, 3));
    }

    public string GetRandomHungryChat()
    {
        return Info.RandomChat(UnityEngine.Random.Range(0, 3), 0);
    }

    public string Description { get { return Info.Description; } }
    public string Breed { get { return Info.Breed; } }

    /// <summary>
    /// 輔助角色可以裝備取用範圍所有的裝備(但牽扯到輔助角色可消耗的經驗)
    /// </summary>
    public List<unitEquip> GetAllowEquips(int inSortKind = -1)
    {
        if (inSortKind < 0)
        {
            // A negative kind means the stored sort preference for equipment is used.
            inSortKind = SortHelper.GetSortKind(ESortType.SortEquip);
        }
        // Sorts the player's equipment list in place, then copies it, so the removals below leave
        // the saved list intact.
        ManagerSave.Player.SortEquip(inSortKind);
        List<unitEquip> equips = new List<unitEquip>(ManagerSave.Player.Equips);
        //@20131213 指定給輔助的角色，只能讓該位輔助使用
        equips.RemoveAll(x => x.UniqueID != 0 && x.UniqueID != DataID);

        //@20131208 未完成配戴輔助裝備的教學則不出現輔助裝備
        if (!Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform))
        {
            // Until the EquipReform tutorial is finished, items whose grow class is EquipNone are
            // hidden.
            equips.RemoveAll(x => x.Info.BaseGrow == E_GrowClass.EquipNone);
        }
        return equips;
    }

    public bool Favorite { get { return ManagerSave.Player.FavoriteCharacters.Contains(DataID); } }

    public int SortJoinType { get { return (int)Info.JoinType; } }
    #endregion
}
