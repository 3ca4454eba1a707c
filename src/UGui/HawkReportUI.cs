/*
 * Scouting report for a battle. It shows one kind icon per enemy property of the level and one
 * avatar per distinct enemy icon across all waves, with boss avatars moved to the front.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using UnityEngine;
using System.Linq;

namespace UGui
{
    public class HawkReportUI : MonoBehaviour
    {
        #region Field

        /// <summary>
        /// 敵方屬性提示
        /// </summary>
        public GameObject EnemyPropRoot;

        public GameObject EnemyContainer;

        public AvatarSettingIcon EnemyIcon;

        public GameObject EnemyHintRoot;

        public GameObject PropertyContainer;

        public SkillKindIcon KindIcon;

        protected List<AvatarSettingIcon> EnemyIcons;

        protected List<SkillKindIcon> Kindicons;

        #endregion Field

        #region Public
        public void Refresh(unitBattleInfo inLevel)
        {
            UIHelper.SetActive(this.EnemyHintRoot, inLevel.EnemyProperty.Count > 0);
            this.Kindicons = this.PropertyContainer.GetComponentsInChildren(this.KindIcon, inLevel.EnemyProperty.Count);

            for (int i = 0; i < Kindicons.Count; i++)
            {
                Kindicons[i].Refresh(inLevel.EnemyProperty[i]);
            }

            List<AvatarSetting> setting = new List<AvatarSetting>();
            List<string> icons = new List<string>();
            List<int> boss = new List<int>();

            for (int i = 0; i < inLevel.Waves.Count; i++)
            {
                for (int j = 0; j < inLevel.Waves[i].Enemys.Count; j++)
                {
                    baseEnemy enemy = inLevel.Waves[i].Enemys[j];
                    unitCharacter avatar = enemy.Character;

                    // An enemy is skipped when it has no character, an ID of 0 or less, or no
                    // icon, or when its icon was already listed. One avatar therefore stands for
                    // all enemies that share an icon, even across waves.
                    if (avatar == null || enemy.ID <= 0 ||
                        string.IsNullOrEmpty(avatar.Icon) ||
                        icons.Contains(avatar.Icon))
                        continue;

                    AvatarSetting temp = new AvatarSetting();
                    temp.Set(avatar);
                    temp.EquipID = enemy.Equip;
                    temp.EquipLevel = enemy.EquipLevel;
                    setting.Add(temp);

                    // icons.Count before the add equals this enemy's index in setting, so boss
                    // records the avatar's position. For example, new enemies A and B in a wave
                    // with BossIdx 1 record B as index 1. A boss whose icon already appeared is
                    // skipped above and is not marked.
                    if (inLevel.Waves[i].BossIdx == j)
                        boss.Add(icons.Count);

                    icons.Add(avatar.Icon);
                }
            }

            // The icon pool is sized to setting, so icon i shows setting i.
            this.EnemyIcons = this.EnemyContainer.GetComponentsInChildren(this.EnemyIcon, setting.Count);

            for (int i = 0; i < EnemyIcons.Count; i++)
            {
                bool isBoss = boss.Contains(i);
                EnemyIcons[i].Refresh(setting[i], isBoss);
                // Each boss is moved to the first sibling in turn, so with several bosses the last
                // one processed ends up first.
                if (isBoss)
                    EnemyIcons[i].transform.SetAsFirstSibling();
            }
        }
        #endregion Public
    }
}
