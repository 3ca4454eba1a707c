using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// The flow of a PvP battle: one wave made of the opponent's team (its leader as the wave's
    /// boss), fought by the player's PvP team; the result goes to the server (pvp/reportbattle),
    /// and the home screen opens the PvP panel again afterwards.
    /// </summary>
    public class PvpBattleState : BaseBattleState
    {
        public override unitBattleInfo GetLevelInfo()
        {
            PvpOpponent opponent = Cache.PvpData;
            unitWave wave = new unitWave();
            wave.Enemys = new List<baseEnemy>(opponent.Team);
            wave.BossIdx = opponent.Leader >= 0 && opponent.Leader < wave.Enemys.Count ? opponent.Leader : -1;
            unitBattleInfo info = new unitBattleInfo();
            info.ID = Cache.BattleID;
            info.Enable = true;
            info.SceneryID = InfoSP.PvpSceneName;
            info.Waves.Add(wave);
            return info;
        }

        public override BattleTeamData GetBattleTeam()
        {
            TeamsData teams = ManagerSave.Player.PvpTeams;
            int index = Mathf.Clamp(teams.team_index, 0, teams.battle_teams.Count - 1);
            return teams.battle_teams[index];
        }

        /// <summary>PvP battles use no items.</summary>
        public override InitBattleItemData GetInitItem()
        {
            return new InitBattleItemData();
        }

        public override void GameEnd(bool bWin)
        {
            Cache.IsLastGamePvp = true;
            ManagerConnect.PvpConnect.RequestEndPvp(bWin, (ok, result) =>
            {
                MyGameMode.BattleEndChangeScene();
            });
        }

        public override void OnExitConfirm()
        {
            GameEnd(false);
        }
    }
}
