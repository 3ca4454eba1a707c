using System;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Time helpers built on a server offset, with formatting, countdowns and localised texts from
    /// LocalizeManager.
    /// </summary>
    public class DateTimeHelper
    {
        public const string DateFormate = "yyyy/MM/dd";
        public const string TimeFormate = "HH:mm";
        public const string FullTimeFormate = "HH:mm:ss";

        public const string DateTimeFormate = "yyyy/MM/dd HH:mm:ss";
        public const string PresentDateTimeFormate = "yyyy/MM/dd HH:mm";

        public static DateTime ZeroDate = new DateTime(1970, 1, 1);

        #region ServerTime

        /// <summary>
        /// 以本機時間為基準, 本機時間 + 此差異 則為實際時間
        /// </summary>
        private static TimeSpan _serverDiff = new TimeSpan(0);

        public static TimeSpan ServerDiff
        {
            get
            {
                return _serverDiff;
            }
        }

        private static DateTime _serverTime = DateTime.UtcNow;

        /// <summary>
        /// 遊戲伺服器時間[UTC時間+8, 不是取機器的系統時間]
        /// </summary>
        public static DateTime ServerTime
        {
            get
            {
                return _serverTime;
            }
            protected set
            {
                _serverTime = value;
                // Offset is measured against local clock time, so every consumer adds it to
                // DateTime.Now.
                _serverDiff = _serverTime - DateTime.Now;
            }
        }

        /// <summary>
        /// 從遊戲伺服器拿到的時間，設定客戶端的計算基準
        /// </summary>
        /// <param name="inStrServerTime"></param>
        public static void SetServerTime(string inStrServerTime)
        {
            if (string.IsNullOrEmpty(inStrServerTime))
            {
                Debug.LogError(string.Format("Set server time is null or empty"));
                // Without a server value the local UTC clock is used, making the offset the local
                // UTC offset.
                ServerTime = DateTime.UtcNow;
                return;
            }
            ServerTime = GetDateTime(inStrServerTime);
        }

        #endregion

        /// <summary>
        /// 遊戲時間(依伺服器時間下去改變)
        /// </summary>
        public static DateTime DateTimeNow
        {
            get { return DateTime.Now + ServerDiff; }
        }

        /// <summary>
        /// 取得系統DateTime的date
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDate()
        {
            return GetLocalTime().ToString(DateFormate);
        }

        /// <summary>
        /// 取得系統DateTime的time
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTime()
        {
            return GetLocalTime().ToString(TimeFormate);
        }

        /// <summary>
        /// 取得系統DateTime
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDateTime()
        {
            return GetLocalTime().ToString(DateTimeFormate);
        }

        /// <summary>
        /// 取得系統DateTime(UTC)的date
        /// </summary>
        /// <returns></returns>
        public static string GetUtcDate()
        {
            return DateTimeNow.ToString(DateFormate);
        }

        /// <summary>
        /// 取得系統DateTime(UTC)的time
        /// </summary>
        /// <returns></returns>
        public static string GetUtcTime()
        {
            return DateTimeNow.ToString(TimeFormate);
        }

        /// <summary>
        /// 取得系統DateTime(UTC)
        /// </summary>
        /// <returns></returns>
        public static string GetUtcDateTime()
        {
            return DateTimeNow.ToString(DateTimeFormate);
        }


        /// <summary>
        /// 取得date(不含time)
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDate(string inDateString)
        {
            if (string.IsNullOrEmpty(inDateString))
                Debug.LogWarning("GetDate ,but inDateString is null or empty."); 

            return string.IsNullOrEmpty(inDateString) ? ZeroDate : DateTime.Parse(inDateString).Date;
        }

        /// <summary>
        /// 取得date和time
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDateTime(string inDateString)
        {
            //時間設定或格式不合法
            if (string.IsNullOrEmpty(inDateString))
                Debug.LogWarning("GetDateTime, but DateString is null or empty."); 

            long ms;
            // Pure digits are read as milliseconds since 1970, anything else as a date text;
            // invalid text throws.
            return string.IsNullOrEmpty(inDateString) ? ZeroDate : long.TryParse(inDateString, out ms) ? MsToDateTime(ms) : DateTime.Parse(inDateString);
        }

        public static DateTime TimeStringToDate(string inTimeString)
        {
            return DateTime.Parse(inTimeString);
        }

        public static DateTime GetLocalTime()
        {
            // Local time here is fixed at server time plus eight hours, not the device's time
            // zone.
            return DateTimeNow.AddHours(8);
        }

        /// <summary>
        /// 從ms轉成DateTime
        /// </summary>
        /// <returns></returns>
        public static DateTime MsToDateTime(string inMs)
        {
            long ms;
            return long.TryParse(inMs, out ms) ? MsToDateTime(ms) : ZeroDate;
        }

        /// <summary>
        /// 從ms轉成DateTime
        /// </summary>
        /// <returns></returns>
        public static DateTime MsToDateTime(long inMs)
        {
            // Milliseconds are counted from 1970 and then converted to the device time zone.
            return ZeroDate.AddMilliseconds(inMs).ToLocalTime();
        }

        /// <summary>
        /// 從DateTime轉成ms
        /// </summary>
        /// <returns></returns>
        public static long DateTimeToMs(DateTime inDateTime)
        {
            // No time-zone conversion is made, so this is not the inverse of MsToDateTime on
            // devices off UTC.
            return (long)(inDateTime - ZeroDate).TotalMilliseconds;
        }

        public static DayOfWeek TodayOfWeek
        {
            get { return GetLocalTime().DayOfWeek; }
        }

        public static string SecondsToTimeString(int inSeconds)
        {
            // Hours are not wrapped at 24; 90061 seconds gives "25:01:01".
            return inSeconds < 0 ? string.Empty : string.Format("{0:00}:{1:00}:{2:00}", inSeconds / 3600, (inSeconds / 60) % 60, inSeconds % 60);
        }


        public static string SecondsToTimeStringShort(int inSeconds)
        {
            if (inSeconds <= 0) return string.Empty;
            int hours = inSeconds / 3600;
            int min = (inSeconds / 60) % 60;
            int sec = inSeconds % 60;
            // An hour or more shows hours and minutes, a minute or more shows mm:ss, otherwise
            // only seconds.
            return inSeconds >= 3600 ? string.Format("{0:00}" + LocalizeManager.Instance.GetMessage("Label_ShortHour") + " {1:00}" + LocalizeManager.Instance.GetMessage("Label_ShortMin"), hours, min) :
                inSeconds >= 60 ? string.Format("{0:00}:{1:00}", min, sec) : string.Format("{0:00}", sec);
        }

        public static string SecondsToMinuteString(int inSeconds)
        {
            return inSeconds < 0 ? string.Empty : string.Format("{0:00}:{1:00}", (inSeconds / 60), (inSeconds % 60));
        }

        public static string TimeSpanToDateTimeString(TimeSpan inSpan, bool inHideSurplus = false)
        {
            // With inHideSurplus, hours are dropped from two days, minutes from one day and
            // seconds from one hour.
            if(inSpan.TotalSeconds <= 0) return string.Empty;

            string str = string.Empty;
            if (inSpan.Days > 0)
                str += inSpan.Days + LocalizeManager.Instance.GetMessage("Label_Day");
            if (inSpan.Hours > 0)
                if (inSpan.TotalSeconds < (60*60*48) || !inHideSurplus)
                    str += inSpan.Hours + LocalizeManager.Instance.GetMessage("Label_Hour");
            if (inSpan.Minutes > 0)
                if (inSpan.TotalSeconds < (60*60*24) || !inHideSurplus)
                    str += inSpan.Minutes + LocalizeManager.Instance.GetMessage("Label_Min");
            if (inSpan.Seconds > 0)
                if (inSpan.TotalSeconds < 3600 || !inHideSurplus)
                    str += inSpan.Seconds + LocalizeManager.Instance.GetMessage("Label_Sec");
            return str;
        }

        public static string SecondsToDateTimeString(int inSeconds, bool inHideSurplus = false)
        {
            if(inSeconds <= 0) return string.Empty;

            int leftSeconds = inSeconds;
            // Splits into days, hours, minutes and seconds; 90061 gives 1 day 1 hour 1 minute 1
            // second.
            int days = leftSeconds / 86400;
            leftSeconds -= (days * 86400);
            int hours = leftSeconds / 3600;
            leftSeconds -= (hours * 3600);
            int minute = leftSeconds / 60;
            leftSeconds -= (minute * 60);

            string str = string.Empty;
            if (days > 0)
                str += days + LocalizeManager.Instance.GetMessage("Label_Day");
            if (hours > 0)
                if (inSeconds < (60 * 60 * 48) || !inHideSurplus)
                    str += hours + LocalizeManager.Instance.GetMessage("Label_Hour");
            if (minute > 0)
                if (inSeconds < (60 * 60 * 24) || !inHideSurplus)
                    str += minute + LocalizeManager.Instance.GetMessage("Label_Min");
            if (leftSeconds > 0)
                if (inSeconds < 3600 || !inHideSurplus)
                    str += leftSeconds + LocalizeManager.Instance.GetMessage("Label_Sec");
            return str;
        }

        public static DateTime GetNextDayOfWeek(DateTime inFromDate, DayOfWeek inDayOfWeek)
        {
            DateTime now = GetLocalTime();
            int fromDateDayOfWeek = (int)inFromDate.DayOfWeek;
            int destDayOfWeek = (int)inDayOfWeek;

            // 如果要算的星期排在指定日期之前, 或是到星期X,但是現在正好是星期X
            if (destDayOfWeek < fromDateDayOfWeek || (destDayOfWeek == fromDateDayOfWeek && (now > inFromDate)))
            {
                destDayOfWeek += 7;
            }
            return inFromDate.AddDays(destDayOfWeek - fromDateDayOfWeek);
        }

        public static DateTime GetNextMonthDayOne(DateTime inFromDate)
        {
            DateTime now = GetLocalTime();
            int fromDay = inFromDate.Day;
            int nextDay = 1; // 下個月的第一天

            // Returns the 1st of the following month, or inFromDate itself when it is the 1st and
            // still in the future.
            if (nextDay < fromDay || (nextDay == fromDay && (now > inFromDate)))
            {
                nextDay += DateTime.DaysInMonth(inFromDate.Year, inFromDate.Month);
            }
            return inFromDate.AddDays(nextDay - fromDay);
        }

        /// <summary>
        /// 此 username 最近登入時間
        /// </summary>
        public static string GetLoginTimeText(string inTime)
        {
            // Compares with the device's local clock, not the server-adjusted time.
            var nowTime = DateTime.Now;
            var loginTime = Convert.ToDateTime(inTime);
            var timeSpan = nowTime - loginTime;
            return GetLoginTimeText(timeSpan);
        }

        /// <summary>
        /// 此 username 最近登入時間
        /// </summary>
        public static string GetLoginTimeText(TimeSpan inSpan)
        {
            var totalDay = inSpan.TotalDays;
            // Over 30 days a fixed text is returned before the smaller ranges are checked.
            if (totalDay > 30)
            {
                return LocalizeManager.Instance.GetMessage("Label_LoginTimeMonth");
            }

            if (inSpan.TotalSeconds < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeNow"));
            }
            if (inSpan.TotalMinutes < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeMinute"), (int) inSpan.TotalMinutes);
            }
            if (totalDay < 1)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeHour"), (int)inSpan.TotalHours);
            }
            return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeDay"), (int) totalDay);
        }

        /// <summary>
        /// 此 username 最近登入時間
        /// </summary>
        public static string GetFriendLoginTimeText(string inTime)
        {
            var nowTime = DateTime.Now;
            var loginTime = Convert.ToDateTime(inTime);
            var timeSpan = nowTime - loginTime;
            var totalDay = timeSpan.TotalDays;
            if (totalDay > 3)
            {
                return LocalizeManager.Instance.GetMessage("Label_LoginTime3Day");
            }

            if (timeSpan.TotalSeconds < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeNow"));
            }
            if (timeSpan.TotalMinutes < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeMinute"), (int)timeSpan.TotalMinutes);
            }
            if (totalDay < 1)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeHour"), (int)timeSpan.TotalHours);
            }
            return string.Format(LocalizeManager.Instance.GetMessage("Label_LoginTimeDay"), (int)totalDay);
        }

        /// <summary>
        /// 取得Message中的TimeText
        /// </summary>
        public static string GetMessageTime(string inTime, bool isShowDate = false)
        {
            var sentTime = GetDateTime(inTime);
            var span = DateTime.Now - sentTime;
            var totalDay = span.TotalDays;
            // Older than three days shows the date and time instead of a relative text unless
            // isShowDate is set.
            if (!isShowDate && totalDay > 3)
            {
                return string.Format("{0}\n{1}", sentTime.ToShortDateString(), sentTime.ToShortTimeString());
            }

            if (span.TotalSeconds < 60)
            {
                // A negative span from clock skew is shown as zero seconds.
                return string.Format(LocalizeManager.Instance.GetMessage("Label_MsgTimeSecond"), span.TotalSeconds < 0 ? 0 : (int)span.TotalSeconds);
            }
            if (span.TotalMinutes < 60)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_MsgTimeMinute"), (int)span.TotalMinutes);
            }
            if (totalDay < 1)
            {
                return string.Format(LocalizeManager.Instance.GetMessage("Label_MsgTimeHour"), (int)span.TotalHours);
            }
            if (!isShowDate)
                return string.Format(LocalizeManager.Instance.GetMessage("Label_MsgTimeDay"), (int)totalDay);
            else
                return sentTime.ToString("yyyy-MM-dd");
        }

        /// <summary>
        ///  取得剩餘秒數
        /// </summary>
        public static int GetLeftSeconds(DateTime inTime)
        {
            // Rounds up, so a target 0.2 seconds away still reports 1 second.
            return DateTimeNow >= inTime ? 0 : Mathf.CeilToInt((float)(inTime - DateTimeNow).TotalSeconds);
        }

        public static int GetLeftSeconds(string inTimeString)
        {
            return GetLeftSeconds(GetDateTime(inTimeString));
        }
    }
}
