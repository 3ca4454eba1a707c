using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Mission page of the battle prepare panel, and the level comparison that rates how hard
    /// a mission is for the player's team.
    /// </summary>
    public class PrepareMissionPage : MonoBehaviour
    {
        // Mission level minus team level, from which each rating starts.
        private const int NightmareGap = 10;
        private const int ChallengerGap = 5;
        private const int InStrengthGap = -2;
        private const int SimpleGap = -8;

        /// <summary>
        /// Rates a level gap (mission level minus the team's average level) as a
        /// MissionDifficultImage.eDifficultLevel value: the higher the gap, the harder.
        /// </summary>
        public static int GetDifficultyLevel(int inLevelGap)
        {
            if (inLevelGap >= NightmareGap)
                return (int)MissionDifficultImage.eDifficultLevel.Nightmare;
            if (inLevelGap >= ChallengerGap)
                return (int)MissionDifficultImage.eDifficultLevel.Challenger;
            if (inLevelGap >= InStrengthGap)
                return (int)MissionDifficultImage.eDifficultLevel.InStrength;
            if (inLevelGap >= SimpleGap)
                return (int)MissionDifficultImage.eDifficultLevel.Simple;
            return (int)MissionDifficultImage.eDifficultLevel.PieceOfCake;
        }

        /// <summary>
        /// Average level of the enemies of all waves; empty slots (ID 0 or less) are left out.
        /// 0 when there are none.
        /// </summary>
        public static int GetEnemyAvarageLevel(List<unitWave> inWaves)
        {
            int total = 0;
            int count = 0;
            if (inWaves != null)
            {
                foreach (unitWave wave in inWaves)
                {
                    foreach (baseEnemy enemy in wave.Enemys)
                    {
                        if (enemy.ID <= 0)
                            continue;
                        total += enemy.Level;
                        count++;
                    }
                }
            }
            return count > 0 ? total / count : 0;
        }

        /// <summary>
        /// Average level of the characters in the player's current team; empty slots are left
        /// out. 0 when the team is empty.
        /// </summary>
        public static int GetPlayerAvarageLevel()
        {
            int total = 0;
            int count = 0;
            foreach (int characterId in ManagerSave.Player.PlayerTeams.CurrentTeam.members)
            {
                if (characterId <= 0)
                    continue;
                unitCharacter character = ManagerSave.Player.FindCharacter(characterId);
                if (character == null)
                    continue;
                total += character.Level;
                count++;
            }
            return count > 0 ? total / count : 0;
        }

        /// <summary>
        /// Shows the page.
        /// </summary>
        public void Refresh()
        {
            gameObject.SetActive(true);
        }
    }
}
