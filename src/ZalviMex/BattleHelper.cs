using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// Battle rules shared by the battle scene and its effects.
    /// </summary>
    public static class BattleHelper
    {
        /// <summary>How much faster the battle runs while speed-up is on.</summary>
        public const float SpeedUpRate = 2f;

        /// <summary>Whether the player turned the battle speed-up on.</summary>
        public static bool IsSpeedUp;

        /// <summary>
        /// The battle speed factor; durations are divided by it (1.5 s at speed 2 takes 0.75 s).
        /// </summary>
        public static float GetNowSpeed
        {
            get { return IsSpeedUp ? SpeedUpRate : 1f; }
        }

        /// <summary>
        /// Called once the game data is read: battles start at normal speed.
        /// </summary>
        public static void InitParameter()
        {
            IsSpeedUp = false;
        }

        /// <summary>
        /// A roll in percent: true with a chance of inPercent out of 100 (0 never, 100 always).
        /// </summary>
        public static bool RandomRange100(int inPercent)
        {
            return UnityEngine.Random.Range(0, 100) < inPercent;
        }

        /// <summary>
        /// The amount a skill or bonus value gives on inBase: a plain amount as it is, a percent
        /// as inBase * inValue / 100 (1000 at 10 percent gives 100).
        /// </summary>
        public static int TransferValueAmount(int inBase, int inValue, E_Skill_Amount inAmount)
        {
            if (inAmount == E_Skill_Amount.Percent)
            {
                return (int)((long)inBase * inValue / 100);
            }
            return inValue;
        }

        /// <summary>
        /// Whether a stage may advise items for this skill target (unitBattleInfo.AdviceItemsKind):
        /// every target but None.
        /// </summary>
        public static bool IsSkillAdviceType(E_SkillKind_Target inType)
        {
            return inType != E_SkillKind_Target.None;
        }

        /// <summary>Whether the target is the fighters' HP, the stat a heal raises.</summary>
        public static bool IsSkillHealType(E_SkillKind_Target inType)
        {
            return inType == E_SkillKind_Target.HP || inType == E_SkillKind_Target.TotalHP;
        }

        /// <summary>
        /// Whether the skill heals: its main part or its effect raises (Promotion) a heal target.
        /// </summary>
        public static bool IsSkillHealType(ref baseSkill inSkill)
        {
            return (inSkill.SkillKind == E_SkillKind.Promotion && IsSkillHealType(inSkill.SkillKindTraget))
                || (inSkill.EffectKind == E_SkillKind.Promotion && IsSkillHealType(inSkill.EffectKindTraget));
        }

        /// <summary>PlayerPrefs key of the player's auto-battle switch (1 on).</summary>
        public const string AutoPrefKey = "BattleAuto";

        /// <summary>Whether the player left auto battle on: screens then go on by themselves.</summary>
        public static bool IsPlayerPrefAuto()
        {
            return PlayerPrefs.GetInt(AutoPrefKey, 0) == 1;
        }

        /// <summary>The fighters that can still act or be aimed at: not empty and not dead.</summary>
        public static List<FighterCommander> PickAvailableFighter(List<FighterCommander> inList)
        {
            List<FighterCommander> result = new List<FighterCommander>();
            if (inList == null)
                return result;
            for (int i = 0; i < inList.Count; i++)
            {
                if (inList[i] != null && !inList[i].IsEmpty && !inList[i].IsDead)
                    result.Add(inList[i]);
            }
            return result;
        }

        /// <summary>
        /// The targets of a skill cast by inCaster: its own team (OurSide) or the other (OtherSide;
        /// bConfused turns it to its own team); of those alive, all for the All range, otherwise
        /// one: inSign when it is alive on that side, else one at random.
        /// </summary>
        public static List<FighterCommander> PickSkillTargets(FighterCommander inCaster, baseSkill inSkill, FighterCommander inSign, bool bConfused)
        {
            bool ourSide = inSkill.SkillTarget == E_Skill_Target.OurSide;
            if (bConfused)
                ourSide = true;
            List<FighterCommander> side = PickAvailableFighter(ourSide ? inCaster.TeamList : inCaster.EnemyList);
            if (bConfused)
                side.Remove(inCaster);
            if (inSkill.SkillRange == E_Skill_Range.All || side.Count <= 1)
                return side;
            if (inSign != null && side.Contains(inSign))
                return new List<FighterCommander> { inSign };
            return new List<FighterCommander> { side[UnityEngine.Random.Range(0, side.Count)] };
        }

        /// <summary>
        /// The damage of an attack: the attacker's attack point (FormulaUtility.AttackPoint: attack
        /// times 0.85..1.15) less the target's defence, at least 1.
        /// </summary>
        public static int GetAttackDamage(FighterCommander inAttacker, FighterCommander inTarget)
        {
            return Mathf.Max(1, FormulaUtility.AttackPoint(inAttacker.Atk) - inTarget.Def);
        }

        /// <summary>
        /// Applies a skill's parts to its targets. Main part (SkillKind on SkillKindTraget):
        /// Promotion of HP/TotalHP heals by SkillValue (SkillValueAmount: a plain amount, or percent
        /// of the current HP for HP and of the full HP for TotalHP), Reduction hurts by it the same
        /// way, Condition switches the targets' property. Effect part (EffectKind on
        /// EffectKindTraget): with an EffectSuccess percent chance each, Promotion adds a buff and
        /// Reduction a debuff of EffectValue lasting EffectRound rounds. inProperty is the caster's.
        /// </summary>
        public static void ProcessSkillEffect(baseSkill inSkill, List<FighterCommander> inTargets, E_Property inProperty)
        {
            if (inTargets == null)
                return;
            for (int i = 0; i < inTargets.Count; i++)
            {
                FighterCommander target = inTargets[i];
                if (target == null || target.IsDead)
                    continue;
                switch (inSkill.SkillKind)
                {
                    case E_SkillKind.Promotion:
                    case E_SkillKind.Reduction:
                        if (IsSkillHealType(inSkill.SkillKindTraget))
                        {
                            int baseHp = inSkill.SkillKindTraget == E_SkillKind_Target.TotalHP ? target.TempTotalHP : target.Hp;
                            int amount = TransferValueAmount(baseHp, inSkill.SkillValue, inSkill.SkillValueAmount);
                            target.UpdateHitPoint(amount, inSkill.SkillKind == E_SkillKind.Promotion, false, inSkill.SkillKind == E_SkillKind.Reduction, true);
                        }
                        break;
                    case E_SkillKind.Condition:
                        E_Property property = TransferSkillTargetProperty(inSkill.SkillKindTraget);
                        if (property != E_Property.None)
                            target.SwitchProperty(property);
                        break;
                }
                if ((inSkill.EffectKind == E_SkillKind.Promotion || inSkill.EffectKind == E_SkillKind.Reduction)
                    && inSkill.EffectKindTraget != E_SkillKind_Target.None
                    && RandomRange100(inSkill.EffectSuccess))
                {
                    FighterCommander.BuffState buff = new FighterCommander.BuffState
                    {
                        Value = inSkill.EffectValue,
                        Round = Mathf.Max(1, inSkill.EffectRound),
                        Amount = inSkill.EffectValueAmount
                    };
                    AddBuffByData(target, buff, inSkill.EffectKindTraget, inSkill.EffectKind == E_SkillKind.Promotion);
                }
            }
        }

        /// <summary>Puts a buff (bBuff) or debuff on the fighter, e.g. one kept in the battle cache.</summary>
        public static void AddBuffByData(FighterCommander inFighter, FighterCommander.BuffState inData, E_SkillKind_Target inKind, bool bBuff)
        {
            if (inFighter == null || inData == null)
                return;
            inFighter.AddBuff(inKind, new FighterCommander.BuffState { Value = inData.Value, Round = inData.Round, Amount = inData.Amount }, bBuff);
        }

        /// <summary>The property the roller mini-game lands on: the result's rank names it (Bad Earth ... Perfect Thunder).</summary>
        public static E_Property TransferProperty(eLittleGameResult inScore)
        {
            switch (inScore)
            {
                case eLittleGameResult.Bad: return E_Property.Earth;
                case eLittleGameResult.Good: return E_Property.Fire;
                case eLittleGameResult.Great: return E_Property.Ice;
                case eLittleGameResult.Perfect: return E_Property.Thunder;
                default: return E_Property.None;
            }
        }

        /// <summary>The skill target that switches fighters to inProperty.</summary>
        public static E_SkillKind_Target TransferSkillProperty(E_Property inProperty)
        {
            switch (inProperty)
            {
                case E_Property.Earth: return E_SkillKind_Target.Earth;
                case E_Property.Fire: return E_SkillKind_Target.Fire;
                case E_Property.Ice: return E_SkillKind_Target.Ice;
                case E_Property.Thunder: return E_SkillKind_Target.Thunder;
                default: return E_SkillKind_Target.None;
            }
        }

        /// <summary>The property a property skill target switches to; None for other targets.</summary>
        public static E_Property TransferSkillTargetProperty(E_SkillKind_Target inTarget)
        {
            switch (inTarget)
            {
                case E_SkillKind_Target.Earth: return E_Property.Earth;
                case E_SkillKind_Target.Fire: return E_Property.Fire;
                case E_SkillKind_Target.Ice: return E_Property.Ice;
                case E_SkillKind_Target.Thunder: return E_Property.Thunder;
                default: return E_Property.None;
            }
        }

        /// <summary>Every fighter starts the round without actions.</summary>
        public static void ResetAttackCountRound(List<FighterCommander> inList)
        {
            for (int i = 0; i < inList.Count; i++)
                inList[i].AttackCount = 0;
        }

        public static void SetFighterSuperMan(List<FighterCommander> inList, bool bSuperMan)
        {
            for (int i = 0; i < inList.Count; i++)
                inList[i].IsSuperMan = bSuperMan;
        }

        public static bool CheckFighterIsRunning(List<FighterCommander> inList)
        {
            return inList.Exists(x => x != null && x.IsRunning);
        }

        /// <summary>How many fighters take part (not empty).</summary>
        public static int CheckFighterPlayCount(List<FighterCommander> inList)
        {
            return inList.FindAll(x => x != null && !x.IsEmpty).Count;
        }

        /// <summary>No fighter is left standing (empty slots count as dead).</summary>
        public static bool CheckFighterAllDead(List<FighterCommander> inList)
        {
            return !inList.Exists(x => x != null && !x.IsDead);
        }

        /// <summary>A fighter that took part has fallen.</summary>
        public static bool CheckFighterAnyDead(List<FighterCommander> inList)
        {
            return inList.Exists(x => x != null && !x.IsEmpty && x.IsDead);
        }

        /// <summary>The fighter of character inID among those taking part; null when none.</summary>
        public static FighterCommander GetTargetWithSpecificID(int inID, List<FighterCommander> inList)
        {
            return inList.Find(x => x != null && !x.IsEmpty && x.Character.DataID == inID);
        }

        /// <summary>The team's leader; null when the team has none.</summary>
        public static FighterCommander GetTeamLeader(List<FighterCommander> inList)
        {
            return inList.Find(x => x != null && !x.IsEmpty && x.IsTeamLeader);
        }
    }
}
