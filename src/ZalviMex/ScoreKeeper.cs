/*
 * Evaluates a battle's star conditions. GameBattleMode and CTBSystem must sit on the same
 * GameObject. GetBattleStar walks the mode's StarList and fills one flag per star. Every star
 * except AllPassed_Star goes through CheckBattleCondition, which reads battle records such as used
 * items, used skills, fighters and rounds. Unknown condition types yield false.
 */
using UnityEngine;


using System.Collections.Generic;

namespace ZalviMex
{
    public class ScoreKeeper : MonoBehaviour
    {
        private GameBattleMode       MyGameMode;
        private CTBSystem            MyCTBSystem;



        void OnDestroy()
        {
            MyGameMode = null;
        }


        void Awake()
        {
            MyGameMode = this.GetComponent<GameBattleMode>();
            MyCTBSystem = this.GetComponent<CTBSystem>();
        }




        /// <summary>
        /// The star at position i in StarList sets result[i]. If the list has fewer than three
        /// entries, the remaining flags stay false.
        /// </summary>
        public bool[] GetBattleStar()
        {
            bool[] result = new bool[3];

            List<StarCondition> starlist = MyGameMode.StarList;

            for (int i = 0; i < starlist.Count; ++i)
            {
                StarCondition starcondition = starlist[i];

                //0則為通關即得之星等
                if (starcondition.EndType == E_BattleEndCondition.AllPassed_Star)
                {
                    result[i] = true;
                    continue;
                }

                // ConditionValue is passed unchanged as each condition's parameter, such as a
                // character id, a skill id or a count.
                result[i] = CheckBattleCondition(starcondition.EndType, starcondition.ConditionValue);
            }

            return result;
        }


        private bool CheckBattleCondition(E_BattleEndCondition eType, int inValue)
        {
            bool ret = false;

            switch (eType)
            {
                //戰鬥過程中，我方角色隊員全存活
                case E_BattleEndCondition.AllSurvive:
                    ret = !BattleHelper.CheckFighterAnyDead(MyGameMode.PlayerFighters);
                    break;

                //戰鬥過程中，我方全部角色都沒使用道具
                case E_BattleEndCondition.NonItem:
                    ret = MyGameMode.UseItemList.Count == 0;
                    break;

                //戰鬥勝利方(完成過關條件)
                case E_BattleEndCondition.BattleWin:
                    ret = MyGameMode.IsVictory;
                    break;

                //觸發對戰車阻擋擊落的角色，要在戰鬥結束時剩餘場上
                case E_BattleEndCondition.SkillKnockDown:
                    ret = MyGameMode.IsSkillKOLast;
                    break;

                //戰鬥中，存活玩家角色方內容含有此角色
                case E_BattleEndCondition.SpecificCharacterOn:
                    // Only a non-null lookup is needed here. Unlike SpecificCharacterWin, neither
                    // death nor victory is checked.
                    FighterCommander target_1 = BattleHelper.GetTargetWithSpecificID(inValue, MyGameMode.PlayerFighters);

                    if (target_1 != null)
                    {
                        ret = true;
                    }
                    break;

                //戰鬥中，指定角色物件要存活，且要戰鬥勝利
                case E_BattleEndCondition.SpecificCharacterWin:
                    FighterCommander target_2 = BattleHelper.GetTargetWithSpecificID(inValue, MyGameMode.PlayerFighters);

                    if(target_2 != null && !target_2.IsDead && MyGameMode.IsVictory)
                    {
                        ret = true;
                    }
                    break;

                //戰鬥中觸發指定技能
                case E_BattleEndCondition.SpecificSkillLaunched:
                    ret = MyGameMode.IsSkillEverUse(inValue);
                    break;

                //戰鬥中升級後的指定技能對怪王有作用
                case E_BattleEndCondition.SpecificSkillToBoss:
                    ret = MyGameMode.IsSkillToBossEverUse(inValue);
                    break;

                //戰鬥中使用指定道具
                case E_BattleEndCondition.SpecificItemUsed:
                    ret = MyGameMode.IsItemEverUse(inValue);
                    break;

                //戰鬥中升級後的指定道具使用後對怪王有作用
                case E_BattleEndCondition.SpecificItemToBoss:
                    ret = MyGameMode.IsItemToBossEverUse(inValue);
                    break;

                //玩家出擊角色數要大於 inValue
                case E_BattleEndCondition.TeamMemberMore:
                    // This is strictly greater: with inValue 3, four fielded fighters pass and
                    // three fail.
                    ret = BattleHelper.CheckFighterPlayCount(MyGameMode.PlayerFighters) > inValue;
                    break;

                //玩家出擊角色數要小於 inValue
                case E_BattleEndCondition.TeamMemberLess:
                    // This is strictly less: with inValue 3, two fighters pass and three fail.
                    ret = BattleHelper.CheckFighterPlayCount(MyGameMode.PlayerFighters) < inValue;
                    break;

                //戰鬥過程中未使用攻擊型道具
                case E_BattleEndCondition.NoneAttackItem:
                    bool bAttack = false;

                    // One attack-type item anywhere in the used list fails the condition. An empty
                    // list passes.
                    foreach (int item_id in MyGameMode.UseItemList)
                    {
                        baseItem item = ManagerData.GameData.GetItem(item_id);

                        if (item.IsAttackType)
                        {
                            bAttack = true;
                            break;
                        }
                    }

                    if (bAttack == false)
                    {
                        ret = true;
                    }
                    break;

                //戰鬥過程中未使用治療型道具
                case E_BattleEndCondition.NoneHealItem:
                    bool bHeal = false;

                    foreach (int item_id in MyGameMode.UseItemList)
                    {
                        baseItem item = ManagerData.GameData.GetItem(item_id);

                        for (int i = 0; i < item.SkillID.Length; ++i)
                        {
                            // Skill slots with an id of 0 or less are skipped as empty.
                            if (item.SkillID[i] <= 0)
                            {
                                continue;
                            }

                            baseSkill skill = ManagerData.GameData.GetSkill(item.SkillID[i]);

                            if (BattleHelper.IsSkillHealType(ref skill))
                            {
                                bHeal = true;
                                break;
                            }
                        }

                        // The inner break only leaves the skill loop. This check then stops
                        // scanning the remaining items.
                        if (bHeal)
                        {
                            break;
                        }
                    }

                    if (bHeal == false)
                    {
                        ret = true;
                    }
                    break;

                //戰鬥過程中，我方全部角色都沒發動主動技能
                case E_BattleEndCondition.NoneActiveSkill:
                    // This counts UseSkillList entries, while UseActiveSkillCount reads
                    // UseSkillCount.
                    ret = MyGameMode.UseSkillList.Count == 0;
                    break;

                //戰鬥過程中未發動治療型技能
                case E_BattleEndCondition.NoneHealSkill:
                    bool bHealSkill = false;

                    foreach (int skillid in MyGameMode.UseSkillList)
                    {
                        baseSkill skill = ManagerData.GameData.GetSkill(skillid);

                        if (BattleHelper.IsSkillHealType(ref skill))
                        {
                            bHealSkill = true;
                            break;
                        }
                    }

                    if (bHealSkill == false)
                    {
                        ret = true;
                    }
                    break;

                //戰鬥過程中行動階段數不超過 inValue
                case E_BattleEndCondition.RoundCount:
                    // The limit is inclusive: with inValue 10, a battle of exactly 10 rounds
                    // passes.
                    ret = MyCTBSystem.TotalRound <= inValue;
                    break;

                //戰鬥過程中使用道具次數要大於或等於 inValue
                case E_BattleEndCondition.UseItemCount:
                    // This is inclusive and reads UseItemCount rather than UseItemList, unlike
                    // NonItem.
                    ret = MyGameMode.UseItemCount >= inValue;
                    break;

                //戰鬥過程中使用主動技能次數要大於或等於 inValue
                case E_BattleEndCondition.UseActiveSkillCount:
                    ret = MyGameMode.UseSkillCount >= inValue;
                    break;

                default:
                    break;
            }


            return ret;
        }
    }

}
