using System;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The result of a mission event: mode 0 mission done, mode 1 mission done with its exp text,
/// mode 2 mission updated with the new step's text. Closing runs the callback.
/// </summary>
public class QuestResultPanel : BaseUiPanel
{
    public Text TextTitle;
    public Text TextInfo;

    /// <summary>
    /// The title of each mode, one picture per mode.
    /// </summary>
    public EnumIcon ModeIcon;

    public int EventId { get; protected set; }

    private Action _callback;

    public void Refresh(int inEventId, int inMode, string inInfo, Action inCallback)
    {
        EventId = inEventId;
        _callback = inCallback;

        baseEvent _event = ManagerData.GameData.GetEvent(inEventId);
        UIHelper.SetText(TextTitle, Util.EventHelper.GetName(_event));
        UIHelper.SetText(TextInfo, inInfo);
        UIHelper.SetActive(TextInfo, !string.IsNullOrEmpty(inInfo));
        UIHelper.SetEnum(ModeIcon, inMode);
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        Action callback = _callback;
        _callback = null;
        ClosePanel(callback);
    }
}
