/*
 * Plays a timed chapter title sequence. BoardOpen fades the board in with ShowMain, then after
 * ShowMainDelay shows TitleLine and runs AnimPlayer, and after ShowAnimDelay starts the close. The
 * close reverses AnimPlayer and, CloseDelay later, reverses ShowMain. The caller's callback fires
 * just after the close starts, not when it ends. Fields left unset in the inspector are found on
 * Awake: the labels by child name, the tweens on this object.
 */
using UnityEngine;
using System;
using System.Collections;

public class Panel_ChapterTitle : MonoBehaviour 
{
    // board components
    public UILabel ChapterNo;
    public UILabel TitleText;

    public TweenAlpha ShowMain;
    public CS_TweenPlayer AnimPlayer;
    public GameObject TitleLine;

    public float ShowMainDelay = 0.2f;
    public float ShowAnimDelay = 1.5f;
    public float CloseDelay = 0.5f;

	void Awake () 
    {
        Init();
	}

    private void Init()
    {
        if (ChapterNo == null)
            ChapterNo = GeneralUtility.GetTypeInChildren<UILabel>(transform, "ChapterNo");

        if (TitleText == null)
            TitleText = GeneralUtility.GetTypeInChildren<UILabel>(transform, "TitleText");

        if (ShowMain == null)
            ShowMain = GetComponent<TweenAlpha>();

        if (AnimPlayer == null)
            AnimPlayer = GetComponent<CS_TweenPlayer>();

        // TitleLine starts hidden, so it appears only once the fade-in delay has passed.
        UGui.UIHelper.SetActive(TitleLine, false);
    }

    public void BoardOpen(Action inCallback = null)
    {
        StartCoroutine(LateBoardOpen(inCallback));
    }

    private IEnumerator LateBoardOpen(Action inCallback = null)
    {
        if (ShowMain != null)
            ShowMain.PlayForward();

        // With the default values, the line and animation start 0.2 s after opening, and the close
        // begins 1.7 s after opening.
        yield return new WaitForSeconds(ShowMainDelay);

        UGui.UIHelper.SetActive(TitleLine, true);
        if (AnimPlayer != null)
            AnimPlayer.PlayForward();

        yield return new WaitForSeconds(ShowAnimDelay);

        BoardClose();

        if (inCallback != null)
            inCallback();
    }

    public void BoardClose()
    {
        StartCoroutine(LateBoardClose());
    }

    private IEnumerator LateBoardClose()
    {
        if (AnimPlayer != null)
            AnimPlayer.PlayReverse();

        yield return new WaitForSeconds(CloseDelay);

        if (ShowMain != null)
             ShowMain.PlayReverse();
    }

    /// <summary>
    /// The content argument fills ChapterNo and the title argument fills TitleText.
    /// </summary>
    public void SetContentMessage(string title, string content)
    {
        if (ChapterNo != null)
            ChapterNo.text = content;

        if (TitleText != null)
            TitleText.text = title;
    }
}
