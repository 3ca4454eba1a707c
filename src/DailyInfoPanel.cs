using System.Collections.Generic;
using UnityEngine;
using UGui;

/// <summary>
/// The daily missions: one DailyInfo row per daily achievement, from the saved state or, when
/// none is saved yet, fresh from the table. A row's claim button sends its gift request itself.
/// </summary>
public class DailyInfoPanel : BaseUiPanel
{
    public GameObject Container;
    public DailyInfo DailyInfoPrefab;

    public List<DailyInfo> DailyInfos { get; protected set; }

    public void Refresh()
    {
        List<unitAchievement> list = new List<unitAchievement>();
        foreach (baseAchievement item in ManagerData.GameData.GetDailyAchievement())
        {
            unitAchievement achievement = ManagerSave.Flags.GetAchievement(item.ID);
            if (achievement == null)
            {
                achievement = new unitAchievement();
                achievement.SetData(item);
            }
            list.Add(achievement);
        }

        DailyInfos = Container.GetComponentsInChildren(DailyInfoPrefab, list.Count);
        for (int i = 0; i < DailyInfos.Count; i++)
        {
            DailyInfos[i].RefreshInfo(list[i]);
        }
    }

    /// <summary>
    /// Claims a finished mission, then redraws the list.
    /// </summary>
    public void OnGotDailyButtonClick(DailyInfo inInfo)
    {
        if (inInfo == null)
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Enter);
        inInfo.GetAchiGift(Refresh);
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
