using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

/// <summary>
/// The device's local notifications that the game has scheduled, by type. The stand-in has no
/// notification service: it keeps the schedule (and logs it). A type is sent only while its
/// switch and the All switch are on (NotificationPanel's "&lt;Type&gt;OptionPrefs", on by
/// default).
/// </summary>
public static class NotificationHelper
{
    public enum ENofiticationType
    {
        /// <summary>Every type; also the key of the player's master switch.</summary>
        All,
        TimerReward,
        Despatch,
        ShopItem,
    }

    /// <summary>
    /// One scheduled notification; Key tells apart those of one type (activity, despatch or toy
    /// slot).
    /// </summary>
    public class Scheduled
    {
        public ENofiticationType Type;
        public string Key;
        public DateTime FireTime;
        public string Title;
        public string Message;
    }

    private static readonly List<Scheduled> _scheduled = new List<Scheduled>();

    public static List<Scheduled> ScheduledList
    {
        get { return _scheduled; }
    }

    /// <summary>
    /// Cancels the scheduled notifications of inType; All cancels every one.
    /// </summary>
    public static void CancelByType(ENofiticationType inType)
    {
        int count = _scheduled.RemoveAll(x => inType == ENofiticationType.All || x.Type == inType);
        Debug.Log("NotificationHelper: cancelled " + count + " notification(s) of type " + inType);
    }

    /// <summary>
    /// Replaces the timer-reward notifications: one at the end time of each activity that uses
    /// notifications and has not ended.
    /// </summary>
    public static void SendAllTimerReward(List<unitActivity> inActivities)
    {
        CancelWhere(x => x.Type == ENofiticationType.TimerReward);
        if (inActivities == null)
        {
            return;
        }
        foreach (unitActivity activity in inActivities)
        {
            if (activity.UseNotification && activity.GetEndDateTime() > Util.DateTimeHelper.DateTimeNow)
            {
                Send(ENofiticationType.TimerReward, activity.Id.ToString(), activity.GetEndDateTime(), activity.NotificationTitle, activity.NotificationMessage);
            }
        }
    }

    /// <summary>
    /// Notifies when despatch inDespatch comes back.
    /// </summary>
    public static void SendDespatch(unitDespatch inDespatch)
    {
        if (inDespatch == null)
        {
            return;
        }
        string key = inDespatch.DataID.ToString();
        CancelWhere(x => x.Type == ENofiticationType.Despatch && x.Key == key);
        if (inDespatch.FinshTime > Util.DateTimeHelper.DateTimeNow)
        {
            Send(ENofiticationType.Despatch, key, inDespatch.FinshTime, inDespatch.Name, LocalizeManager.Instance.GetMessage("Notification_Despatch"));
        }
    }

    /// <summary>
    /// Notifies when the toy in slot inIndex has finished its work (its toy buff ends).
    /// </summary>
    public static void SendShopItem(unitShopItem inShopItem, int inIndex)
    {
        CancelShopItem(inIndex);
        BuffData buff = ManagerSave.Player.Buffs.GetToyBuff(inIndex);
        if (inShopItem == null || !inShopItem.Info.UseNotification || buff == null || buff.buff_effect.LeftSeconds <= 0)
        {
            return;
        }
        Send(ENofiticationType.ShopItem, inIndex.ToString(), buff.buff_effect.EndTime, inShopItem.Name, LocalizeManager.Instance.GetMessage("Notification_ShopItem"));
    }

    public static void CancelShopItem(int inIndex)
    {
        string key = inIndex.ToString();
        CancelWhere(x => x.Type == ENofiticationType.ShopItem && x.Key == key);
    }

    private static void CancelWhere(Predicate<Scheduled> inMatch)
    {
        foreach (Scheduled scheduled in _scheduled.FindAll(inMatch))
        {
            Debug.Log("NotificationHelper: cancelled " + scheduled.Type + " " + scheduled.Key);
        }
        _scheduled.RemoveAll(inMatch);
    }

    private static void Send(ENofiticationType inType, string inKey, DateTime inFireTime, string inTitle, string inMessage)
    {
        if (PlayerPrefs.GetInt(ENofiticationType.All + "OptionPrefs", 1) == 0 || PlayerPrefs.GetInt(inType + "OptionPrefs", 1) == 0)
        {
            return;
        }
        _scheduled.Add(new Scheduled { Type = inType, Key = inKey, FireTime = inFireTime, Title = inTitle, Message = inMessage });
        Debug.Log("NotificationHelper: " + inType + " " + inKey + " at " + inFireTime);
    }
}
