/*
 * Reports the current PVP team to Google Analytics under the PVP category. It sends one event for
 * the leader, one for each member id above zero, and one for the equipment of each such member who
 * is found locally, is equipped and has a positive equipment id.
 */
using Obrivel;

using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// 玩家排出来的PVP队伍需要记录GA
    /// </summary>
    public static class PvpPrepareHelper
    {
        /// <summary>
        /// 记录PVP备战GA
        /// </summary>
        public static void GALogPvP(ePvpAction inType, string inLable, long inValue = 0)
        {
            Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.PVP.ToString(), inType.ToString(), inLable, inValue);
        }

        /// <summary>
        /// 记录排出去的PVP备战GA
        /// </summary>
        public static void GALogPvP()
        {
            // The current team is read from saved player data each time this is called.
            var curPvpTeamData = ManagerSave.Player.PvpTeams.CurrentTeam;

            GALogPvP(ePvpAction.PvpLeader, curPvpTeamData.LeaderId.ToString(), 0);

            var members = curPvpTeamData.members;
            for (var i = 0; i < members.Count; i++)
            {
                var id = members[i];
                // Member ids of 0 or below are skipped entirely.
                if (id <= 0) continue;
                GALogPvP(ePvpAction.PvpMemeber, id.ToString());

                var character = ManagerSave.Player.FindCharacter(id);
                // A member not found locally has already been logged but gets no equipment event.
                if (character == null) continue;
                var characterEquip = character.Equip;
                if (character.IsEquiped && characterEquip.DataID > 0)
                {
                    GALogPvP(ePvpAction.PvpEquip, characterEquip.DataID.ToString());
                }
            }
        }
    }
}
