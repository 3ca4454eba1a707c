using System;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The book animation shown when a new battle story opens: the battle's name on the book; a
/// click closes it and runs the callback.
/// </summary>
public class BookPanel : BaseUiPanel
{
    public Text TextTitle;

    private Action _callback;

    public void Show(string inTitle, Action inCallback)
    {
        _callback = inCallback;
        UIHelper.SetText(TextTitle, inTitle);
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        Action callback = _callback;
        _callback = null;
        ClosePanel(callback);
    }
}
