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
    }
}
