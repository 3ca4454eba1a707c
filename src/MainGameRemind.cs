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

    /// <summary>The banner of an activity running now (its name), or none.</summary>
    public GameObject ExpObject;
    public Text TextExp;

    /// <summary>Shows the banner of the running activity, or hides it (inShow false, no activity).</summary>
    public void SetExp(bool inShow, unitActivity inActivity)
    {
        if (ExpObject != null)
            ExpObject.SetActive(inShow);
        if (inShow && TextExp != null && inActivity != null && inActivity.LocalizeName != null)
            TextExp.text = inActivity.Name;
    }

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
