using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The base's activity quests: lists the activities running now (TextEmpty when there is none).
/// </summary>
public class BaseEventPanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/BaseEventPanel";

    public GameObject Container;
    public Text TextEmpty;

    /// <summary>
    /// The activities in their time window.
    /// </summary>
    public List<unitActivity> Activities { get; protected set; }

    public void Refresh()
    {
        Activities = new List<unitActivity>();
        foreach (unitActivity activity in ManagerData.GameData.GetActivityData())
        {
            if (activity.GetStartTime() <= Util.DateTimeHelper.DateTimeNow && activity.GetEndDateTime() >= Util.DateTimeHelper.DateTimeNow)
            {
                Activities.Add(activity);
            }
        }
        UIHelper.SetActive(TextEmpty, Activities.Count == 0);
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
