using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reminder bubble of the main screen: shows a message (a server broadcast) for a while.
/// </summary>
public class MainGameRemind : MonoBehaviour
{
    public GameObject RemindObject;
    public Text TextRemind;
    public float ShowSeconds = 5f;

    public void ShowRemind(string inMessage)
    {
        StopAllCoroutines();
        if (TextRemind != null)
            TextRemind.text = inMessage;
        if (RemindObject != null)
            RemindObject.SetActive(true);
        StartCoroutine(HideLater());
    }

    IEnumerator HideLater()
    {
        yield return new WaitForSeconds(ShowSeconds);
        if (RemindObject != null)
            RemindObject.SetActive(false);
    }
}
