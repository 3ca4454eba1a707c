using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    /// <summary>
    /// Mission page of the battle prepare panel: the battle of the battle cache (name, cost, how
    /// hard it is for the team, the enemies, rewards and star conditions), the team, the battle
    /// items in use and the friend helper; the buttons pick the suggested items, refill the items
    /// for crystals, pick a helper and start the battle. Also the level comparison that rates how
    /// hard a mission is for the player's team.
    /// </summary>
    public class PrepareMissionPage : MonoBehaviour
    {
        public Text TextBattleName;
        public Text TextAdviceLevel;
        public BattleCostUI CostUI;
        public MissionDifficultImage DifficultImage;
        public HawkReportUI HawkReport;
        public BattleGiftGrid GiftUI;
        public BattleConditionText ConditionText;
        /// <summary>One per team slot: the name and level of the character in it.</summary>
        public Text[] TextMembers;
        /// <summary>One per item slot: the item in use and how many are held.</summary>
        public Text[] TextItems;
        public Text TextFriend;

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

        static NewBattleCache Cache { get { return ManagerTempInfo.Temp.NewBattleCache; } }

        /// <summary>
        /// Shows the page for the cached battle.
        /// </summary>
        public void Refresh()
        {
            gameObject.SetActive(true);
            unitBattleInfo level = ManagerData.GameData.GetNewBattleInfo(Cache.BattleID, Cache.Difficulty);
            unitBattle battle = ManagerData.GameData.GetNewBattleData(Cache.BattleID);
            UIHelper.SetText(TextBattleName, battle != null ? battle.Name : string.Empty);
            UIHelper.SetText(TextAdviceLevel, (level.AdviceLevel > 0 ? level.AdviceLevel : GetEnemyAvarageLevel(level.Waves)).ToString());
            if (CostUI != null)
                CostUI.Refresh(level);
            if (DifficultImage != null)
                DifficultImage.Refresh(level);
            if (HawkReport != null)
                HawkReport.Refresh(level);
            if (GiftUI != null)
                GiftUI.Refresh(level.GiftList);
            if (ConditionText != null)
                ConditionText.Refresh(level.Stars);

            List<int> members = ManagerSave.Player.PlayerTeams.CurrentTeam.members;
            for (int i = 0; TextMembers != null && i < TextMembers.Length; i++)
            {
                unitCharacter character = i < members.Count && members[i] > 0 ? ManagerSave.Player.FindCharacter(members[i]) : null;
                UIHelper.SetText(TextMembers[i], character == null ? string.Empty : string.Format("{0} Lv.{1}", character.Name, character.Level));
            }
            string[] slots = ManagerSave.Player.UsingItems;
            for (int i = 0; TextItems != null && i < TextItems.Length; i++)
            {
                int id;
                unitItem item = i < slots.Length && int.TryParse(slots[i], out id) ? ManagerSave.Player.FindItem(id) : null;
                UIHelper.SetText(TextItems[i], item == null ? string.Empty : string.Format("{0} x{1}", item.Name, item.OwnerCount));
            }
            UIHelper.SetText(TextFriend, Cache.FriendCache.ItsID == 0 ? string.Empty : Cache.FriendCache.PlayerName);
        }

        /// <summary>Puts the items suggested for the battle in the item slots.</summary>
        public void OnButtonAdviceItemClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            BattlePrepareHelper.SetAdviceUsingItem(Cache.BattleID, Cache.Difficulty, Refresh);
        }

        /// <summary>Refills the items in the slots for crystals.</summary>
        public void OnButtonSupplyClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            List<int> items = new List<int>();
            foreach (string slot in ManagerSave.Player.UsingItems)
            {
                int id;
                if (int.TryParse(slot, out id) && id > 0 && !items.Contains(id))
                    items.Add(id);
            }
            if (items.Count > 0)
                CostCrystalHelper.BuyItemSupplyReload(items, Refresh);
        }

        /// <summary>Opens the list of friends and other players who can lend a character.</summary>
        public void OnButtonFriendClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            PrepareFriendPanel panel = CanvasControl.Instance.ShowPanel<PrepareFriendPanel>(PrepareFriendPanel.Name);
            if (panel != null)
                panel.Refresh(Refresh);
        }

        /// <summary>
        /// Starts the battle once the cost and backpack checks pass and the player accepted going
        /// without items or a friend helper: the items in use go to the server, then the battle
        /// begins.
        /// </summary>
        public void OnButtonStartClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (!BattlePrepareHelper.IsReadyForBattle(Cache.BattleID, Cache.Difficulty))
                return;
            BattlePrepareHelper.NoticeNoUsingItem(inItems =>
            {
                if (!inItems)
                    return;
                BattlePrepareHelper.NoticeNoFriend(inFriend =>
                {
                    if (!inFriend)
                        return;
                    BattlePrepareHelper.SendUsingItemsToServer(inSent =>
                    {
                        if (inSent)
                            BattlePrepareHelper.SendNewBattleBeginToServer();
                    });
                });
            });
        }
    }
}
