using System.Collections.Generic;
using DataTable;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// The daily login reward of the current server day; shown once a day after the home screen
    /// loads, and from the dock and system menus. One tile (GeneralDailyRewardInfo) per day of the
    /// Dailys table ("Dailys": a gift per day): the days up to today's are claimed (the server
    /// mails each on the day's first sign-in), today's and tomorrow's are marked. After the last
    /// day the table starts again, a new round.
    /// </summary>
    public class DailyLoginRewardPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/DailyLoginRewardPanel";
        public const string DaysKey = "Dailys";

        public Text TextDate;
        public GameObject Container;
        public GeneralDailyRewardInfo DailyInfoPrefab;

        public List<GeneralDailyRewardInfo> DailyInfos { get; protected set; }

        /// <summary>
        /// Shows the server day of the reward and the days of the current round.
        /// </summary>
        public void Refresh()
        {
            UIHelper.SetText(TextDate, ManagerSave.Player.DailyDate.ToString("yyyy/MM/dd"));

            List<baseGift> gifts = new List<baseGift>();
            List<baseDaily> dailys = ManagerData.GameData.AllDaily;
            JSONObject days = dailys.Count > 0 && dailys[0].Data != null ? dailys[0].Data[DaysKey] : null;
            for (int i = 0; days != null && i < days.Count; i++)
            {
                gifts.Add(Util.JsonHelper.JSONObjectToObject<baseGift>(days[i]));
            }

            DailyInfos = Container.GetComponentsInChildren(DailyInfoPrefab, gifts.Count);
            if (gifts.Count == 0)
            {
                return;
            }
            // DailyCount 1 is the first day of the first round.
            int dayIndex = Mathf.Max(ManagerSave.Player.DailyCount - 1, 0);
            int round = dayIndex / gifts.Count;
            int today = dayIndex % gifts.Count;
            for (int i = 0; i < DailyInfos.Count; i++)
            {
                DailyRewardData data = new DailyRewardData
                {
                    DailyIndex = i,
                    rewarddata = gifts[i],
                    bToday = i == today,
                    bTomorrowday = i == today + 1,
                    bGot = i <= today,
                };
                DailyInfos[i].RefreshGeneralDailyRewardInfo(data, round * gifts.Count + i);
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }
    }
}
