using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The board that shows the place and map name on entering an event map, for ShowTime seconds.
/// </summary>
public class ChapterTitlePanel : MonoBehaviour
{
    public GameObject Board;
    public Text TextLocation;
    public Text TextMap;

    public float ShowTime = 2f;

    public void SetContentMessage(string inLocationName, string inMapName)
    {
        UIHelper.SetText(TextLocation, inLocationName);
        UIHelper.SetText(TextMap, inMapName);
    }

    /// <summary>
    /// Shows the board, hides it after ShowTime and then runs inOnClosed.
    /// </summary>
    public void BoardOpen(Action inOnClosed)
    {
        gameObject.SetActive(true);
        UIHelper.SetActive(Board, true);
        StartCoroutine(ProcessBoard(inOnClosed));
    }

    private IEnumerator ProcessBoard(Action inOnClosed)
    {
        yield return new WaitForSeconds(ShowTime);
        UIHelper.SetActive(Board, false);
        if (inOnClosed != null)
        {
            inOnClosed();
        }
    }
}
