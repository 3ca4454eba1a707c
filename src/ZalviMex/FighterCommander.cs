using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// One fighter in a battle: a pet of the player's team (or a friend's or helper's) or an enemy
    /// slot. It holds the battle stats taken from its character and equipment (Hp of TempTotalHP,
    /// attack, defence, speed, angry value), its normal attack, talents and active skill, its buffs
    /// and property, and raises the events the CTB system and the battle view listen to. An enemy
    /// slot without a character of the current wave is empty (SetVaild(false)) and counts as dead.
    /// </summary>
    public class FighterCommander : MonoBehaviour
    {
        /// <summary>The angry value at which it is full (the tutorial fills it with 100).</summary>
        public const int MaxAngry = 100;

        /// <summary>Angry value gained when a teammate falls.</summary>
        public const int AngryOnTeammateDead = 10;

        /// <summary>A buff or debuff on the fighter: its value and the rounds (own actions) it lasts.</summary>
        [Serializable]
        public class BuffState
        {
            public int Value;
            public int Round;
            public E_Skill_Amount Amount;
        }

        static FighterPositionData BattlePositionData;

        /// <summary>Spawn and battle points shared by all fighters of the scene.</summary>
        public static void SetBattlePositionData(FighterPositionData inData)
        {
            BattlePositionData = inData;
        }

        public SkeletonAnimation SkeletonAnim;

        // Who it is
        /// <summary>The character fighting; null for an empty slot.</summary>
        public unitCharacter Character { get; private set; }
        /// <summary>The art it is shown with (spine module, icon, profile picture).</summary>
        public ArtSources Sources { get; private set; }
        public unitEquip Equip { get; private set; }
        public bool IsTeamLeader;
        public bool IsFriend;
        public bool IsBoss;
        /// <summary>Whether confusion shows its visual effect on this fighter.</summary>
        public bool MayIdiot = true;
        public LeaderSkillData LeaderData = new LeaderSkillData();
        public List<FighterCommander> TeamList = new List<FighterCommander>();
        public List<FighterCommander> EnemyList = new List<FighterCommander>();

        bool mIsPlayer;
        /// <summary>
        /// Whether it fights on the player's side: its team is the battle's player list, or (no
        /// battle mode in the scene) as set.
        /// </summary>
        public bool IsPlayer
        {
            get
            {
                GameBattleMode mode = BattleMode;
                if (mode != null && mode.PlayerFighters != null && TeamList != null)
                    return TeamList == mode.PlayerFighters;
                return mIsPlayer;
            }
            set { mIsPlayer = value; }
        }

        // Stats
        int mHp;
        public int TempTotalHP;
        public int Atk;
        public int Def;
        public int Speed;
        public int AngryValue;
        /// <summary>Angry value gained by each own action (the character's Angry).</summary>
        public int AngryGain;
        public E_Property MyProperty { get; private set; }
        public eCreatureType MyCreatureType { get { return Character == null ? eCreatureType.Undefine : Character.CreatureType; } }

        /// <summary>Actions taken in the current round (BattleHelper.ResetAttackCountRound clears it).</summary>
        public int AttackCount;
        /// <summary>Set while nothing can hurt it (mini-game shows, the end of the battle).</summary>
        public bool IsSuperMan;
        /// <summary>Whether the active skill has been used for attack (kept in the battle cache).</summary>
        public bool UseSkillAtk;

        // Skills
        public baseSkill NormalAttack;
        public List<baseSkill> Talents = new List<baseSkill>();
        /// <summary>The active skill the player launches when the angry value is enough.</summary>
        public baseSkill NowSkill;
        public unitAI AI { get; private set; }

        public Dictionary<E_SkillKind_Target, BuffState> BuffMap = new Dictionary<E_SkillKind_Target, BuffState>();
        public Dictionary<E_SkillKind_Target, BuffState> DebuffMap = new Dictionary<E_SkillKind_Target, BuffState>();

        bool mVaild;
        public bool IsEmpty { get { return !mVaild || Character == null; } }
        public bool IsDead { get { return IsEmpty || mHp <= 0; } }
        /// <summary>Confused: its normal attacks hit its own team.</summary>
        public bool IsIdiot { get { return DebuffMap.ContainsKey(E_SkillKind_Target.Confusion); } }

        public int Hp
        {
            get { return mHp; }
            set
            {
                bool wasDead = IsDead;
                mHp = Mathf.Clamp(value, 0, TempTotalHP);
                if (OnHitPointChanged != null)
                    OnHitPointChanged(this, mHp);
                if (!wasDead && IsDead && OnDead != null)
                    OnDead(this);
            }
        }

        // Events: the CTB system and the battle view register on these.
        public event Action<FighterCommander, int> OnHitPointChanged;
        public event Action<FighterCommander, int> OnDamaged;
        public event Action<FighterCommander> OnAngryChanged;
        public event Action<FighterCommander> OnDead;
        public event Action<FighterCommander> OnAttack;
        public event Action<FighterCommander, baseSkill> OnLaunchSkill;
        public event Action<FighterCommander, baseSkill> OnSkillEnd;
        public event Action<FighterCommander, baseSkill> OnTalentSkill;
        public event Action<FighterCommander, E_SkillKind_Target> OnBuffAdded;
        public event Action<FighterCommander, E_SkillKind_Target> OnBuffRemoved;
        public event Action<FighterCommander, string> OnBuffNotify;
        public event Action<FighterCommander, E_Property> OnPropertyChanged;
        public event Action<FighterCommander, bool> OnIdiot;

        // Movement
        Vector3 mMoveFrom, mMoveTo;
        float mMoveTime, mMoveDuration;
        public bool IsRunning { get; private set; }

        GameBattleMode mBattleMode;
        GameBattleMode BattleMode
        {
            get
            {
                if (mBattleMode == null)
                    mBattleMode = FindObjectOfType<GameBattleMode>();
                return mBattleMode;
            }
        }

        List<FighterCommander> mTeammates = new List<FighterCommander>();

        #region - Setup -
        /// <summary>
        /// Takes the character and equipment: HP, attack and defence are the character's class
        /// values plus the equipment's, a player's pet adds its album team bonus; speed and angry
        /// gain are the character's. Talents are the unlocked ones; the first is the active skill.
        /// </summary>
        public void SetInfo(unitCharacter inChar, unitEquip inEquip)
        {
            Character = inChar;
            Sources = inChar != null ? inChar.CosplayArtSource() : null;
            Equip = inEquip ?? new unitEquip();
            mVaild = inChar != null;
            BuffMap.Clear();
            DebuffMap.Clear();
            AngryValue = 0;
            AttackCount = 0;
            UseSkillAtk = false;
            if (inChar == null)
            {
                TempTotalHP = mHp = 0;
                return;
            }
            int hp = inChar.BaseHP, atk = inChar.BaseAtk, def = inChar.BaseDef;
            if (!unitEquip.IsNullOrEmpty(Equip))
            {
                hp += Equip.FinalHP;
                atk += Equip.FinalAtk;
                def += Equip.FinalDef;
            }
            TempTotalHP = Mathf.Max(1, hp);
            Atk = atk;
            Def = def;
            Speed = inChar.Speed;
            AngryGain = inChar.Angry;
            mHp = TempTotalHP;
            MyProperty = unitEquip.IsNullOrEmpty(Equip) ? E_Property.None : Equip.Property;

            NormalAttack = inChar.NewNormalAttack;
            Talents = IsEnemyData(inChar) ? inChar.TalentsForEnemy : inChar.TalentsForPlayer;
            NowSkill = Talents.Count > 0 ? Talents[0] : new baseSkill();
            if (SkeletonAnim != null && Sources.Module != null)
                SkeletonAnim.Init(Sources.Module.SData, Sources.Module.SkinName, ManagerInfo.Animation(E_Anim.Idle));
        }

        bool IsEnemyData(unitCharacter inChar)
        {
            return TeamList != null && BattleMode != null && TeamList == BattleMode.EnemyFighters;
        }

        /// <summary>Adds a PvP opponent's album bonding bonus to its stats.</summary>
        public void SetEnemyAlbumAbility(List<AlbumBondingInfo> inList)
        {
            if (IsEmpty || inList == null)
                return;
            int hp = AlbumHelper.GetBondingAbilityHp(Character.DataID, inList);
            TempTotalHP += hp;
            mHp += hp;
            Atk += AlbumHelper.GetBondingAbilityAttack(Character.DataID, inList);
            Def += AlbumHelper.GetBondingAbilityDefence(Character.DataID, inList);
        }

        public void SetAI(unitAI inAI)
        {
            AI = inAI;
        }

        /// <summary>An invalid slot is empty: it takes no turn and counts as dead.</summary>
        public void SetVaild(bool bVaild)
        {
            mVaild = bVaild;
            if (!bVaild)
            {
                Character = null;
                Sources = null;
                mHp = 0;
            }
        }

        public void SetScale(float inScale)
        {
            transform.localScale = new Vector3(inScale, inScale, 1f);
        }

        public void SetSkillAttack(bool bUse)
        {
            UseSkillAtk = bUse;
        }

        public Transform GetTransform()
        {
            return transform;
        }
        #endregion

        #region - Battle -
        /// <summary>
        /// Hurts (or with bHeal heals) by inValue; super men take no damage. The flags say whether
        /// to show the number, whether it was critical, whether it counts as a hit (wakes
        /// confusion up) and whether it came from a skill.
        /// </summary>
        public void UpdateHitPoint(int inValue, bool bHeal, bool bCritical, bool bHit, bool bSkill)
        {
            if (IsEmpty)
                return;
            if (bHeal)
            {
                if (IsDead)
                    return;
                Hp = mHp + Mathf.Max(0, inValue);
                return;
            }
            if (IsSuperMan || inValue <= 0)
                return;
            if (OnDamaged != null)
                OnDamaged(this, inValue);
            Hp = mHp - inValue;
        }

        /// <summary>
        /// Adds to the angry value (0..MaxAngry); bShowGain says whether the gain is shown over the
        /// fighter (the AP bar follows either way).
        /// </summary>
        public void AddAngryValue(int inValue, bool bShowGain = true)
        {
            if (IsEmpty)
                return;
            AngryValue = Mathf.Clamp(AngryValue + inValue, 0, MaxAngry);
            if (OnAngryChanged != null)
                OnAngryChanged(this);
            if (bShowGain && inValue > 0)
                NotifyBuff("+" + inValue);
        }

        public void SwitchProperty(E_Property inProperty)
        {
            MyProperty = inProperty;
            if (OnPropertyChanged != null)
                OnPropertyChanged(this, inProperty);
        }

        public void AddBuff(E_SkillKind_Target inKind, BuffState inData, bool bBuff)
        {
            if (IsDead || inData == null)
                return;
            (bBuff ? BuffMap : DebuffMap)[inKind] = inData;
            if (OnBuffAdded != null)
                OnBuffAdded(this, inKind);
            if (!bBuff && inKind == E_SkillKind_Target.Confusion && MayIdiot && OnIdiot != null)
                OnIdiot(this, true);
        }

        public void RemoveBuff(E_SkillKind_Target inKind, bool bBuff)
        {
            if (!(bBuff ? BuffMap : DebuffMap).Remove(inKind))
                return;
            if (OnBuffRemoved != null)
                OnBuffRemoved(this, inKind);
            if (!bBuff && inKind == E_SkillKind_Target.Confusion && OnIdiot != null)
                OnIdiot(this, false);
        }

        /// <summary>Each own action uses up one round of every buff and debuff.</summary>
        void SpendBuffRound()
        {
            foreach (var map in new[] { BuffMap, DebuffMap })
            {
                bool isBuff = map == BuffMap;
                foreach (E_SkillKind_Target kind in new List<E_SkillKind_Target>(map.Keys))
                {
                    if (--map[kind].Round <= 0)
                        RemoveBuff(kind, isBuff);
                }
            }
        }

        /// <summary>
        /// Its turn in the CTB: an enemy with a full enough angry value launches its active skill,
        /// otherwise it makes a normal attack (a confused fighter hits its own team), gains its
        /// angry value and spends a round of its buffs. inSign is the enemy the player marked.
        /// </summary>
        public void DoAction(FighterCommander inSign = null)
        {
            if (IsDead)
                return;
            ++AttackCount;
            if (!IsPlayer && CanLaunchActiveSkill())
            {
                LaunchActiveSkill();
            }
            else
            {
                // A normal attack aims at the other side (its row gives the range).
                baseSkill attack = NormalAttack;
                attack.SkillTarget = E_Skill_Target.OtherSide;
                List<FighterCommander> targets = BattleHelper.PickSkillTargets(this, attack, IsIdiot ? null : inSign, IsIdiot);
                for (int i = 0; i < targets.Count; i++)
                {
                    targets[i].UpdateHitPoint(BattleHelper.GetAttackDamage(this, targets[i]), false, false, true, false);
                }
                PlaySpecifyAnimation(E_Anim.Atk, false);
                AddAngryValue(AngryGain);
            }
            SpendBuffRound();
            if (OnAttack != null)
                OnAttack(this);
        }

        public bool CanLaunchActiveSkill()
        {
            return !IsDead && NowSkill.ID != 0 && AngryValue >= Mathf.Max(1, NowSkill.SkillValue);
        }

        /// <summary>
        /// Launches the active skill on its targets when the angry value pays its cost
        /// (SkillValue): the damage part hits as an attack, the rest goes through
        /// BattleHelper.ProcessSkillEffect.
        /// </summary>
        public bool LaunchActiveSkill()
        {
            if (!CanLaunchActiveSkill())
                return false;
            baseSkill skill = NowSkill;
            AddAngryValue(-Mathf.Max(1, skill.SkillValue));
            UseSkillAtk = true;
            if (OnLaunchSkill != null)
                OnLaunchSkill(this, skill);
            List<FighterCommander> targets = BattleHelper.PickSkillTargets(this, skill, null, false);
            if (skill.SkillBaseKind == E_SkillBaseKind.Attack && skill.SkillTarget == E_Skill_Target.OtherSide)
            {
                for (int i = 0; i < targets.Count; i++)
                    targets[i].UpdateHitPoint(BattleHelper.GetAttackDamage(this, targets[i]), false, false, true, true);
            }
            BattleHelper.ProcessSkillEffect(skill, targets, MyProperty);
            PlaySpecifyAnimation(E_Anim.Skill_01, false);
            if (OnSkillEnd != null)
                OnSkillEnd(this, skill);
            return true;
        }

        /// <summary>
        /// Runs the AI's skills whose launch timing is inTiming (wave start, boss wave start), as
        /// long as it has launches left; inTarget, when given, is the fighter they aim at.
        /// </summary>
        public void ApplyAI(E_LaunchTiming inTiming, FighterCommander inTarget)
        {
            if (AI == null || IsDead)
                return;
            List<AI> list = AI.AIList;
            for (int i = 0; i < list.Count; i++)
            {
                AI ai = list[i];
                if (ai.LaunchCondition.Timing != inTiming || ai.Skills == null || ai.Skills.Count == 0)
                    continue;
                if (ai.LimitTimes > 0 && AI.RemainTimes(i) <= 0)
                    continue;
                if (ai.Chances > 0 && !BattleHelper.RandomRange100(ai.Chances))
                    continue;
                baseSkill skill = ManagerData.GameData.GetSkill(ai.Skills[AI.CurSkillIdx(i) % ai.Skills.Count]);
                AI.SpendOnce(i);
                List<FighterCommander> targets = inTarget != null ? new List<FighterCommander> { inTarget } : BattleHelper.PickSkillTargets(this, skill, null, false);
                if (OnTalentSkill != null)
                    OnTalentSkill(this, skill);
                BattleHelper.ProcessSkillEffect(skill, targets, MyProperty);
            }
        }

        public void Revive()
        {
            if (IsEmpty)
                return;
            BuffMap.Clear();
            DebuffMap.Clear();
            AngryValue = 0;
            Hp = TempTotalHP;
            SetDeadEffect(false);
        }

        /// <summary>Teammates' falls raise this fighter's angry value.</summary>
        public void RegisterTeammateEvent()
        {
            UnRegisterTeammateEvent();
            if (TeamList == null)
                return;
            for (int i = 0; i < TeamList.Count; i++)
            {
                if (TeamList[i] == this || TeamList[i] == null)
                    continue;
                TeamList[i].OnDead += OnTeammateDead;
                mTeammates.Add(TeamList[i]);
            }
        }

        public void UnRegisterTeammateEvent()
        {
            for (int i = 0; i < mTeammates.Count; i++)
            {
                if (mTeammates[i] != null)
                    mTeammates[i].OnDead -= OnTeammateDead;
            }
            mTeammates.Clear();
        }

        void OnTeammateDead(FighterCommander inMate)
        {
            if (!IsDead)
                AddAngryValue(AngryOnTeammateDead);
        }

        public void NotifyBuff(string inMessage)
        {
            if (OnBuffNotify != null)
                OnBuffNotify(this, inMessage);
        }
        #endregion

        #region - Show -
        /// <summary>Runs to inPos over inDuration seconds (IsRunning until there).</summary>
        public void PlayRunning(Vector3 inPos, float inDuration)
        {
            MoveTo(inPos, inDuration);
            if (!IsDead)
                PlaySpecifyAnimation(E_Anim.Run, true);
        }

        public void PlayJump(Vector3 inPos, float inDuration)
        {
            MoveTo(inPos, inDuration);
            if (!IsDead)
                PlaySpecifyAnimation(E_Anim.Jump, false);
        }

        void MoveTo(Vector3 inPos, float inDuration)
        {
            mMoveFrom = transform.position;
            mMoveTo = inPos;
            mMoveTime = 0f;
            mMoveDuration = inDuration;
            IsRunning = true;
            if (inDuration <= 0f)
                FinishMove();
        }

        void FinishMove()
        {
            transform.position = mMoveTo;
            IsRunning = false;
        }

        void Update()
        {
            if (!IsRunning)
                return;
            mMoveTime += Time.deltaTime;
            if (mMoveTime >= mMoveDuration)
                FinishMove();
            else
                transform.position = Vector3.Lerp(mMoveFrom, mMoveTo, mMoveTime / mMoveDuration);
        }

        /// <summary>Back to idle (or the dead look), facing the middle of the field.</summary>
        public void RecoverNormalAnimation(Vector3 inMiddle)
        {
            if (IsEmpty)
                return;
            PlaySpecifyAnimation(IsDead ? E_Anim.Weak : E_Anim.Idle, true);
        }

        public void PlaySpecifyAnimation(E_Anim inAnim, bool bLoop)
        {
            if (SkeletonAnim != null)
                SkeletonAnim.PlayAnim(ManagerInfo.Animation(inAnim), BattleHelper.GetNowSpeed, bLoop);
        }

        /// <summary>Plays inAnim once, then goes back to idle.</summary>
        public void PlaySpecifyAnimationRecovery(E_Anim inAnim)
        {
            if (SkeletonAnim != null)
                SkeletonAnim.PlayAnim(ManagerInfo.Animation(inAnim), BattleHelper.GetNowSpeed, () => RecoverNormalAnimation(transform.position), false);
        }

        /// <summary>Seconds inAnim plays; the stand-in skeleton has no timings, so one second.</summary>
        public float GetAnimationDuration(E_Anim inAnim)
        {
            return 1f;
        }

        public void SetDeadEffect(bool bActive)
        {
            if (SkeletonAnim != null)
                SkeletonAnim.gameObject.SetActive(!bActive || !IsDead);
        }

        public void SetRendererVisable(bool bActive)
        {
            if (SkeletonAnim != null)
                SkeletonAnim.gameObject.SetActive(bActive);
        }

        public void SetVfxVisable(bool bActive)
        {
            mVfxVisable = bActive;
        }
        bool mVfxVisable = true;
        public bool IsVfxVisable { get { return mVfxVisable; } }

        public int SortOrder { get; private set; }
        public void SetSortOrder(int inOrder)
        {
            SortOrder = inOrder;
        }

        /// <summary>
        /// Called after the fighters are re-sorted: effects are children of the fighter's
        /// transform, so their scale already follows it and there is nothing to redo here.
        /// </summary>
        public void RefreshVfxScale()
        {
        }
        #endregion
    }
}
