using System.Collections.Generic;
using UnityEngine;
using Util;

/// <summary>
/// The announcements, each a title and text shown between its start and end time
/// ("yyyy/MM/dd HH:mm:ss").
/// </summary>
public class AnnounceTableData
{
    public int Id;
    public string StartTime;
    public string EndTime;
    public baseLocalMessage LocalizeTitle;
    public baseLocalMessage LocalizeContent;

    /// <summary>The title and text in the current language.</summary>
    public string Title { get { return LocalizeTitle == null ? string.Empty : LocalizeTitle.GetMessage(); } }
    public string Content { get { return LocalizeContent == null ? string.Empty : LocalizeContent.GetMessage(); } }

    protected static TableDataSource<AnnounceTableData> _dataSource;

    public static TableDataSource<AnnounceTableData> DataSource
    {
        get
        {
            if (!ForceInitialized) {
                Debug.LogError("注意 Init()一定要在ManagerBundler.cs line 96呼叫，否則在Assetbundle模式下取用資料會有非同步的時間差");
            }
            if (_dataSource == null) {
                _dataSource = new TableDataSource<AnnounceTableData>("AnnounceTableData", GetKey);
            }
            return _dataSource;
        }
    }

    public static bool ForceInitialized { get; protected set; }

    public static void Init()
    {
        ForceInitialized = true;
        TableDataSource<AnnounceTableData> test = DataSource;
    }

    public static string GetKey(AnnounceTableData inData)
    {
        return inData.Id.ToString();
    }

    /// <summary>
    /// The announcements whose time window holds the server time, in table order; an empty time
    /// leaves that side open.
    /// </summary>
    public static List<AnnounceTableData> GetAnnounceDataInTime()
    {
        System.DateTime now = DateTimeHelper.DateTimeNow;
        return DataSource.Datas.FindAll(x =>
            (string.IsNullOrEmpty(x.StartTime) || DateTimeHelper.GetDateTime(x.StartTime) <= now) &&
            (string.IsNullOrEmpty(x.EndTime) || now <= DateTimeHelper.GetDateTime(x.EndTime)));
    }
}
