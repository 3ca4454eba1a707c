using System;
using UnityEngine.UI;
using Util;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    /// <summary>
    /// PvP lobby: the season's score and rank, the opponents (pvp/getinfo), refreshing them
    /// (pvp/rebattlelist, free once the cooldown has passed, otherwise for crystals), starting a
    /// match (pvp/startbattle, then the battle), the ranking (pvp/top) and the PvP team, which
    /// CharacterInfoPanel edits.
    /// </summary>
    public class PvpPreparePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PvpPreparePanel";

        public Text TextScore;
        public Text TextRank;
        public Text TextOpponentCount;
        public TimerUI OpponentCdTimer;
        /// <summary>
        /// One per team slot: the name and level of the character in it.
        /// </summary>
        public Text[] TextMembers;
        /// <summary>One per opponent of the list: its name, its leader and whether it is beaten.</summary>
        public Text[] TextOpponents;
        /// <summary>One per line of the ranking: place, name and score.</summary>
        public Text[] TextRanks;

        public override void AfterOpen()
        {
            // Opened again after a PvP battle: the next return home does not open it.
            ManagerTempInfo.Temp.NewBattleCache.IsLastGamePvp = false;
            RefreshTeamUI();
            ManagerConnect.PvpConnect.RequestPvpInfo((inSuccess, inInfo) =>
            {
                if (inSuccess)
                {
                    RefreshInfo();
                }
            });
        }

        /// <summary>
        /// Shows the characters of the current PvP team.
        /// </summary>
        public void RefreshTeamUI()
        {
            if (TextMembers == null)
            {
                return;
            }
            BattleTeamData team = ManagerSave.Player.PvpTeams.CurrentTeam;
            for (int i = 0; i < TextMembers.Length; i++)
            {
                unitCharacter character = i < team.members.Count && team.members[i] > 0
                    ? ManagerSave.Player.FindCharacter(team.members[i])
                    : null;
                UIHelper.SetText(TextMembers[i], character == null ? string.Empty : string.Format("{0} Lv.{1}", character.Name, character.Level));
            }
        }

        /// <summary>
        /// Shows the score, rank and opponents of the last PvP info.
        /// </summary>
        public void RefreshInfo()
        {
            ResponsePvpInfo info = ManagerSave.Player.PvpInfo;
            if (info == null)
            {
                return;
            }
            UIHelper.SetText(TextScore, info.Score.score.ToString());
            UIHelper.SetText(TextRank, info.rank.ToString());
            UIHelper.SetText(TextOpponentCount, info.OpponentList.FindAll(x => !x.Won).Count.ToString());
            for (int i = 0; TextOpponents != null && i < TextOpponents.Length; i++)
            {
                PvpOpponent opponent = i < info.OpponentList.Count ? info.OpponentList[i] : null;
                baseEnemy leader = opponent != null && opponent.Leader >= 0 && opponent.Leader < opponent.Team.Count ? opponent.Team[opponent.Leader] : new baseEnemy();
                unitCharacter character = leader.Character;
                UIHelper.SetText(TextOpponents[i], opponent == null ? string.Empty
                    : string.Format("{0} {1} Lv.{2}{3}", opponent.Name, character == null ? string.Empty : character.Name, leader.Level, opponent.Won ? " ✓" : string.Empty));
            }
            if (OpponentCdTimer != null)
            {
                OpponentCdTimer.SetCountdownDateTime(info.OpponentListCd, null);
            }
        }

        /// <summary>
        /// New opponents: free once the cooldown has passed, otherwise paid in crystals.
        /// </summary>
        public void OnButtonRefreshOpponentClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ResponsePvpInfo info = ManagerSave.Player.PvpInfo;
            bool free = info == null || DateTimeHelper.DateTimeNow >= info.OpponentListCd;
            ManagerConnect.PvpConnect.RequestRefreshOpponent(free, (inSuccess, inResult) =>
            {
                if (inSuccess)
                {
                    RefreshInfo();
                }
            });
        }

        /// <summary>
        /// Starts the match with opponent inIndex of the list, if it is not beaten yet.
        /// </summary>
        public void OnOpponentClicked(int inIndex)
        {
            ResponsePvpInfo info = ManagerSave.Player.PvpInfo;
            if (info == null || inIndex < 0 || inIndex >= info.OpponentList.Count || info.OpponentList[inIndex].Won)
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Enter);
            PvpPrepareHelper.GALogPvP();
            PvpOpponent opponent = info.OpponentList[inIndex];
            ManagerConnect.PvpConnect.RequestStartPvp(opponent, (inSuccess, inResult) =>
            {
                if (!inSuccess)
                {
                    return;
                }
                // The match is a battle against the opponent's team, back home afterwards.
                NewBattleCache cache = ManagerTempInfo.Temp.NewBattleCache;
                cache.Setup(0, 0, eBattleDifficulty.Easy, false, string.Empty);
                cache.BattleType = eBattleType.PVP;
                cache.PvpData = opponent;
                CanvasControl.Instance.HidePanel<DockPanel>();
                CanvasControl.Instance.HidePanel<InspectPanel>();
                ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, InfoSP.PvpSceneName);
            });
        }

        /// <summary>Shows the first page of the ranking (pvp/top).</summary>
        public void OnButtonRankClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ManagerConnect.PvpConnect.RequestRankboard(0, (inSuccess, inTop) =>
            {
                if (!inSuccess)
                {
                    return;
                }
                for (int i = 0; TextRanks != null && i < TextRanks.Length; i++)
                {
                    PvpRankData line = i < inTop.TopList.Count ? inTop.TopList[i] : null;
                    UIHelper.SetText(TextRanks[i], line == null ? string.Empty : string.Format("{0}. {1} {2}", line.rank, line.name, line.score));
                }
            });
        }

        /// <summary>
        /// Opens the team editor on the PvP team.
        /// </summary>
        public void OnButtonEditTeamClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            CharacterInfoPanel panel = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel");
            if (panel != null)
            {
                panel.Refresh(eEditorTeamMode.PvP);
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
