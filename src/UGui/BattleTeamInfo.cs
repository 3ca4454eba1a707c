/*
 * Shows the player's current team in the battle UI. For each member slot, it looks up the saved
 * character. A filled slot shows its icon, attribute, feature and mood; an empty slot hides these
 * and plays a placeholder tween instead. The leader slot also shows the leader marker and passes
 * its character to LeaderUI.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

using Util;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    public class BattleTeamInfo : MonoBehaviour
    {
        #region Field

        public Image[] TeamImage;

        public DOTweenAnimation[] TeamTween;

        public Image[] LeaderImage;

        public EnumIcon[] TeamAttribute;

        public EnumIcon[] TeamFeature;

        public EnumIcon[] TeamMood;

        public LeaderSkillInfoUI LeaderUI;

        #endregion Field

        public void Refresh()
        {
            BattleTeamData teamData = ManagerSave.Player.PlayerTeams.CurrentTeam;

            // The image, tween and icon arrays are indexed by slot, so each must be at least as
            // long as the team's member list.
            for (int index = 0; index < teamData.members.Count; index++)
            {
                var charId = teamData.members[index];
                unitCharacter character = ManagerSave.Player.FindCharacter(charId);
                // Attribute state 0 is what an empty slot shows.
                int property = 0;

                if (character != null && character.DataID != 0)
                {
                    property = (int)character.Property;
                    ManagerBundle.GameBundle.GetSpriteAsync(character.Icon, E_BundleKind.Icon_Characters, this.TeamImage[index]);
                    TeamTween[index].DOPause();
                    UIHelper.SetEnum(TeamFeature[index], (int)character.Feature);
                    UIHelper.SetEnum(TeamMood[index], (int)character.Mood);
                }
                else
                {
                    // The tween plays only for empty slots and is paused above once a character
                    // fills the slot.
                    TeamTween[index].DOPlay();
                }

                UIHelper.SetEnum(TeamAttribute[index], property);
                // Visibility treats a missing character or DataID 0 as an empty slot, matching the
                // check above.
                bool hasCharacter = character != null && character.DataID != 0;
                UIHelper.SetActive(this.TeamImage[index], hasCharacter);
                UIHelper.SetActive(this.LeaderImage[index], teamData.leader == index);
                UIHelper.SetActive(TeamFeature[index], hasCharacter);
                UIHelper.SetActive(TeamMood[index], hasCharacter);
                UIHelper.SetActive(TeamTween[index], !hasCharacter);

                if (teamData.leader == index)
                {
                    // LeaderUI receives whatever the lookup returned for the leader slot, which
                    // may be null or a character with DataID 0 when that slot is empty.
                    this.LeaderUI.Refresh(character);
                }
            }
        }
    }
}
