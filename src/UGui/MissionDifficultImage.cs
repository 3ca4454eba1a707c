/*
 * Shows a mission's difficulty as a sprite. The gap between the mission's level and the player's
 * average level is mapped through PrepareMissionPage.GetDifficultyLevel to one of five levels, and
 * the sprite for that level is set on every image in ImageList.
 */
using ZalviMex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class MissionDifficultImage : MonoBehaviour
    {
        #region Field

        public List<Image> ImageList;

        public Sprite CakeSprite;

        public Sprite EasySprite;

        public Sprite WellSprite;

        public Sprite ChallangeSprite;

        public Sprite DangerousSprite;

        /// <summary>
        /// GetDifficultyLevelNew casts an integer straight into this enum, so 0 reads as Nightmare
        /// and 4 as PieceOfCake.
        /// </summary>
        public enum eDifficultLevel
        {
            Nightmare = 0,
            Challenger = 1,
            InStrength = 2,
            Simple = 3,
            PieceOfCake = 4,
        }

        #endregion Field

        #region Funtion

        #region Public

        public void Refresh(unitBattleInfo inData)
        {
            var type = GetDifficultyLevelNew(inData);
            var sprite = GetDifficultSprite(type);

            for (int i = 0; i < ImageList.Count; i++)
            {
                // Every image in the list gets the same sprite.
                this.ImageList[i].sprite = sprite;
            }
        }

        #endregion Public

        #region  Private

        public static float NightmareRange = 2.5f;

        public static float ChallangeRange = 1.5f;

        public static float WellRange = 1f;

        public static float EasyRange = 0.5f;

        public eDifficultLevel GetDifficultyLevelNew(unitBattleInfo inData)
        {
            int playerLevel = PrepareMissionPage.GetPlayerAvarageLevel();
            // The advised level is used when it is positive; otherwise, the enemies' average level
            // across the waves is used.
            int missionLevel = inData.AdviceLevel > 0 ? inData.AdviceLevel : PrepareMissionPage.GetEnemyAvarageLevel(inData.Waves);
            // A positive gap means the mission is above the player; an advised level of 30 against
            // a player average of 25 gives 5.
            int diff = missionLevel - playerLevel;

            int result = PrepareMissionPage.GetDifficultyLevel(diff);

            return (eDifficultLevel)result;
        }

        public Sprite GetDifficultSprite(eDifficultLevel inType)
        {
            Sprite temp = null;

            switch (inType)
            {
                case eDifficultLevel.Nightmare:
                    temp = DangerousSprite;
                    break;
                case eDifficultLevel.Challenger:
                    temp = ChallangeSprite;
                    break;
                case eDifficultLevel.InStrength:
                    temp = WellSprite;
                    break;
                case eDifficultLevel.Simple:
                    temp = EasySprite;
                    break;
                case eDifficultLevel.PieceOfCake:
                // Values outside 0 to 4 also fall through to CakeSprite.
                default:
                    temp = CakeSprite;
                    break;
            }

            return temp;
        }
        #endregion Private

        #endregion Funtion
    }
}
