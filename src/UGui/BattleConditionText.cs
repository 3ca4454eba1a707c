/*
 * Builds the star-condition panel of a battle. Each condition slot gets a localized description
 * and, when the condition names a character, skill or item, an icon. A row of star icons shows
 * which stars are earned. Descriptions come from a localization key built from the condition type,
 * with the referenced name or count inserted into its {0} placeholder. Star state is written in
 * two passes: UpdateStar sets the stars from one result list, then UpdateStarForce lights extra
 * stars from a second list without turning any off, so calling them in that order shows both sets
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleConditionText : MonoBehaviour
    {
        #region  Field

        /// <summary>
        /// The three lists are parallel by condition index; the count of ConditionTextList decides
        /// how many conditions Refresh reads.
        /// </summary>
        public List<Text> ConditionTextList = new List<Text>(3);

        /// <summary>
        /// One icon per star; its enum state is 0 for a star not earned, or the difficulty value
        /// plus one for an earned star.
        /// </summary>
        public List<EnumIcon> StarList = new List<EnumIcon>(3);

        public List<Image> ImageList = new List<Image>(3);

        #endregion Field

        /// <summary>
        /// 刷新獲得條件描述
        /// </summary>
        /// <param name="inStar"></param>
        public void Refresh(List<StarCondition> inStar)
        {
            // The loop is bounded by the text list, so inStar must hold at least
            // ConditionTextList.Count entries. ImageList may be shorter, and slots past its end
            // get text only.
            for (var i = 0; i < this.ConditionTextList.Count; i++)
            {
                UIHelper.SetText(this.ConditionTextList[i], GetConditionDescription(inStar[i].EndType, inStar[i].ConditionValue));

                if (this.ImageList.Count > i)
                {
                    SetConditionImage(inStar[i].EndType, inStar[i].ConditionValue, this.ImageList[i]);
                }
            }
        }

        /// <summary>
        /// 更新獲得的星數
        /// </summary>
        /// <param name="inStar">所獲得星數的狀態</param>
        /// <param name="inDifficulty">難度</param>
        public void UpdateStar(List<bool> inStar, eBattleDifficulty inDifficulty)
        {
            for (var i = 0; i < inStar.Count && i < this.StarList.Count; i++)
            {
                // Earned stars take the difficulty's enum value plus one, which keeps 0 free for
                // "not earned". For example, a difficulty whose value is 2 sets state 3, and a
                // false entry sets 0.
                int z = inStar[i] ? (int)inDifficulty + 1 : 0;
                UIHelper.SetEnum(this.StarList[i], z);
            }
        }

        /// <summary>
        /// 強迫更新獲得的星數
        /// </summary>
        /// <param name="inStar">所獲得星數的狀態</param>
        /// <param name="inDifficulty">難度</param>
        public void UpdateStarForce(List<bool> inStar, eBattleDifficulty inDifficulty)
        {
            // 用來強制顯示過關紀錄。
            for (var i = 0; i < inStar.Count && i < this.StarList.Count; i++)
            {
                // Only earned entries are written, so a star already lit by UpdateStar stays lit
                // when this list has false at the same index.
                if (inStar[i])
                {
                    int z = inStar[i] ? (int)inDifficulty + 1 : 0;
                    UIHelper.SetEnum(this.StarList[i], z);
                }
            }
        }

        #region Tool
        #region Static
        /// <summary>
        /// 取得關卡條件的描述文字
        /// </summary>
        /// <param name="eType"></param>
        /// <param name="inValue"></param>
        /// <returns></returns>
        public static string GetConditionDescription(E_BattleEndCondition eType, int inValue)
        {
            // Concatenating the enum gives its member name, so each condition type has its own
            // key: "BattleCondition_" followed by that name. The cases below format the message's
            // {0} placeholder.
            string result = LocalizeManager.Instance.GetMessage("BattleCondition_" + eType);

            switch (eType)
            {
                // For character conditions, inValue is a character ID, and that character's name
                // fills the placeholder.
                case E_BattleEndCondition.SpecificCharacterOn:
                case E_BattleEndCondition.SpecificCharacterWin:
                    {
                        string talentSkillName = ManagerData.GameData.GetCharacter(inValue).Name;
                        result = string.Format(result, talentSkillName);
                    }
                    break;
                // For skill conditions, inValue is a skill ID, and the skill's name fills the
                // placeholder.
                case E_BattleEndCondition.SpecificSkillLaunched:
                case E_BattleEndCondition.SpecificSkillToBoss:
                    {
                        string talentSkillName = ManagerData.GameData.GetSkill(inValue).Name;
                        result = string.Format(result, talentSkillName);
                    }
                    break;
                case E_BattleEndCondition.SpecificItemUsed:
                case E_BattleEndCondition.SpecificItemToBoss:
                    {
                        string itemName = ManagerData.GameData.GetItem(inValue).Name;
                        result = string.Format(result, itemName);
                    }
                    break;
                // Count conditions put the number itself into the text; for example, a round limit
                // of 5 fills {0} with "5".
                case E_BattleEndCondition.TeamMemberMore:       // 角色人數等於或大於
                case E_BattleEndCondition.TeamMemberLess:       // 角色人數等於或小於
                case E_BattleEndCondition.RoundCount:           // 回合數等於或小於
                case E_BattleEndCondition.UseItemCount:
                case E_BattleEndCondition.UseActiveSkillCount:
                    {
                        result = string.Format(result, inValue);
                    }
                    break;
            }

            // Condition types that the switch does not list return the localized message
            // unchanged.
            return result;
        }

        public static void SetConditionImage(E_BattleEndCondition eType, int inValue, Image inImage)
        {
            // The image's parent is hidden first and shown again only when a usable icon is found.
            // Conditions without an enabled record or icon ID, and types the switch does not list,
            // therefore leave the slot hidden.
            UIHelper.SetActive(inImage.transform.parent, false);

            switch (eType)
            {
                case E_BattleEndCondition.SpecificCharacterOn:
                case E_BattleEndCondition.SpecificCharacterWin:
                    {
                        baseCharacter character = ManagerData.GameData.GetCharacter(inValue);

                        if (character.Enable && !string.IsNullOrEmpty(character.IconID))
                        {
                            UIHelper.SetActive(inImage.transform.parent, true); 
                            // The sprite is loaded asynchronously into the image, so it can appear
                            // after the parent has already been shown.
                            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, inImage);
                        }
                    }
                    break;
                case E_BattleEndCondition.SpecificSkillLaunched:
                case E_BattleEndCondition.SpecificSkillToBoss:
                    {
                        // A skill's image is the icon of the first character in the game data
                        // whose TalentID list contains the skill ID.
                        baseCharacter character = ManagerData.GameData.DataCharacters.Find(x => x.TalentID.ToList().Contains(inValue));

                        if (character.Enable && !string.IsNullOrEmpty(character.IconID))
                        {
                            UIHelper.SetActive(inImage.transform.parent, true); 
                            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, inImage);
                        }
                    }
                    break;
                case E_BattleEndCondition.SpecificItemUsed:
                case E_BattleEndCondition.SpecificItemToBoss:
                    {
                        baseItem item = ManagerData.GameData.GetItem(inValue);

                        if (item.Enable && !string.IsNullOrEmpty(item.IconID))
                        {
                            UIHelper.SetActive(inImage.transform.parent, true); 
                            ManagerBundle.GameBundle.GetSpriteAsync(item.IconID, E_BundleKind.Icon_Items, inImage);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion Static
        #endregion Tool
    }
}
