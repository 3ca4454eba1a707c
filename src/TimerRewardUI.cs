/*
 * Shows the timer-reward button only while a reward window is open and not yet claimed. Awake
 * loads all timer-reward activities. Start hides the button. While enabled, a repeating one-second
 * invoke runs Refresh, which calls HasReward to set the button's visibility and CurrentActivity.
 * Clicking re-checks HasReward, requests the reward from the server and, on success, opens the
 * reward panel and passes the activity list to NotificationHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;


public class TimerRewardUI : MonoBehaviour
{
    public Button ButtonTimerReward;

    public Text TextTime;

    #region Member

    public List<unitActivity> Activities { get; protected set; }

    protected unitActivity CurrentActivity;

    #endregion

    #region Mono

    void Awake()
    {
        Activities = ManagerData.GetAllTimerReward();
    }

	// Use this for initialization
	void Start ()
    {
		UGui.UIHelper.SetActive(ButtonTimerReward, false);
	}

    void OnEnable()
    {
        // The no-argument IsInvoking checks for any pending invoke, so re-enabling does not stack
        // a second repeating call. OnDisable cancels it.
        if (!IsInvoking())
            InvokeRepeating("OnSecondUpdate", 1f, 1f);
    }

    void OnDisable()
    {
        if (IsInvoking())
            CancelInvoke("OnSecondUpdate");
    }

    void OnSecondUpdate()
    {
        Refresh();
    }
    #endregion

    #region Function

    public void Refresh()
    {
        UGui.UIHelper.SetActive(ButtonTimerReward, HasReward(out CurrentActivity));
    }

    #endregion

	#region NGUI

	public void OnButtonTimerRewardClicked()
	{
		UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);

        unitActivity activity;

        // 去後端請求獎勵
        if (!HasReward(out activity))
            return;

        ManagerConnect.Info.RequestTimerReward(activity, (bool result, ZalviMex.NetworkData.ResponseTimerReward response) =>
            {
                if (!result)
                    return;

                // 顯示獎勵面板
                UGui.RewardPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.RewardPanel>("UGuiPrefabs/RewardPanel");

                if (panel != null)
                {
                    panel.Refresh(response.reward);
                }

                NotificationHelper.SendAllTimerReward(Activities);
            });
    }

    #endregion

    #region Func

    /// <summary>
    /// Returns the first activity whose window contains now and whose start is after the last
    /// claimed reward. It also writes that window to TextTime as a side effect. Example: window
    /// 12:00–14:00, now 13:00, last claim 11:30 gives true and "12:00~14:00". A last claim at 12:10
    /// is at or after the start, so the activity is skipped.
    /// </summary>
    public bool HasReward(out unitActivity outActivity)
    {
        DateTime cur = DateTimeHelper.DateTimeNow;

        for (int i = 0; i < Activities.Count; i++)
        {
            unitActivity activity = Activities[i];

            DateTime startTime = activity.GetStartTime();
            DateTime endTime = activity.GetEndDateTime();

            if (cur < startTime || cur > endTime || ManagerSave.Player.LastTimerReward >= startTime)
            {
                continue;
            }

            UGui.UIHelper.SetText(TextTime, startTime.ToString("HH:mm") + "~" + endTime.ToString("HH:mm"));

            outActivity = activity;
            return true;
        }

        // Callers always receive a non-null value for the out parameter, even when no activity
        // qualifies.
        outActivity = new unitActivity();
        return false;
    }

    #endregion
}
