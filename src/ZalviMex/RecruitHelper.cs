/*
 * Drives the recruit screens. When the search timer ends, the hawkeye panel is hidden and recruit
 * info is fetched again. Unless the Gacha system is locked, a successful fetch picks a panel from
 * the saved recruit status: Interview shows candidates and every other status shows
 * HawkeyeCenterPanel. A single candidate opens the detail panel directly; closing it resets the
 * local recruit data on success and fetches again, so the flow returns to the status check.
 * Several candidates open the list panel instead.
 */
using System.Collections.Generic;

using Obrivel;

using ZalviMex.NetworkData;

using UGui;

using UnityEngine;
namespace ZalviMex
{
    public class RecruitHelper
    {
        static System.Action<bool, ResponseRecruitResult> TryOnPickCandidate;
        static System.Action<bool> TryOnConfirmCandidate;

        /// <summary>
        /// 搜查完成后的响应
        /// </summary>
        public static void RecruitTimesUp()
        {
            CanvasControl.Instance.HidePanel<HawkeyeCenterPanel>();

            SendRecruitInfoRequestToServer();
        }

        public static void SendRecruitInfoRequestToServer()
        {
            // While Gacha is locked, a lock message is shown and no request is sent.
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.Gacha))
            {
                SystemSwitchHelper.ShowLockMessage();
                return;
            }

            ManagerConnect.Gacha.RequestRecruitInfo((ret, response) =>
            {
                // A failed request shows nothing.
                if (!ret) return;

                // The status is read from saved player data rather than from the response object.
                var status = ManagerSave.Player.MyRecruit.Status;
                ShowPanel(status);
            });
        }

        public static void ShowPanel(eRecruitStatus inType)
        {
            switch (inType)
            {
                case eRecruitStatus.Interview:
                    ShowInterviewPanel(ManagerSave.Player.MyRecruit.CandidateList);
                    break;

                case eRecruitStatus.Searching:
                case eRecruitStatus.None:
                // Any status other than Interview, including unknown values, shows the search
                // panel.
                default:
                    CanvasControl.Instance.ShowPanel<HawkeyeCenterPanel>("UGuiPrefabs/HawkeyeCenterPanel");
                    break;
            }
        }

        public static void ShowInterviewPanel(List<CandidateInfo> inList)
        {
            // A null or empty candidate list shows no panel.
            if (inList == null || inList.Count == 0) return;

            if (inList.Count == 1)
            {
                // 只有一个角色直接打开侦探面板呈现给玩家
                ShowInterviewPanel(inList[0].id, 0, isOk =>
                {
                    if (isOk)
                    {
                        ManagerSave.Player.MyRecruit.Reset();
                    }

                    // Recruit info is fetched again whether or not the interview succeeded, so the
                    // screen matches the server afterwards.
                    SendRecruitInfoRequestToServer();
                });
            }
            else
            {
                CanvasControl.Instance.ShowPanel<InterviewListPanel>("UGuiPrefabs/InterviewListPanel");
            }
        }

        public static void ShowInterviewPanel(int inCharacterId, int inIndex, System.Action<bool> inCallback)
        {
            var interview = CanvasControl.Instance.ShowPanel<InterviewDetailPanel>("UGuiPrefabs/InterviewDetailPanel");
            // If the panel cannot be shown, the callback receives false at once.
            if (interview == null)
            {
                if (inCallback != null) inCallback(false);
                return;
            }

            // The index is passed on to the panel, and its result is forwarded unchanged.
            interview.Refresh(inCharacterId, ret =>
            {
                if (inCallback != null) inCallback(ret);
            }, inIndex);
        }
    }
}
