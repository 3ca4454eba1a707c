using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reminder bubble of the main screen (the mascot Choco's): shows a message for a while, a
/// server broadcast or a remind of the ChocoRemind table when its event happens (NewMail: the
/// player has more mails than before, or some on arriving home).
/// </summary>
public class MainGameRemind : MonoBehaviour
{
    public GameObject RemindObject;
    public Text TextRemind;
    public float ShowSeconds = 5f;

    // The mails the player held when last looked at; -1 before the first look.
    private int _mailCount = -1;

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

    void Update()
    {
        int mailCount = ManagerSave.Player.Mails.Count;
        if (mailCount > System.Math.Max(_mailCount, 0))
        {
            Remind(E_ChocoRemindKind.NewMail);
        }
        _mailCount = mailCount;
    }

    /// <summary>
    /// Shows one message, picked at random, of a usable remind of inEvent; its Chick says how
    /// often: 0 always, 1 one time in two, 2 one time in three.
    /// </summary>
    public void Remind(E_ChocoRemindKind inEvent)
    {
        List<baseChocoRemind> reminds = ManagerData.GameData.GetChocoReminds(inEvent).FindAll(x => x.Enable && x.RemindMsgs.Count > 0);
        if (reminds.Count == 0)
            return;
        baseChocoRemind remind = reminds[Random.Range(0, reminds.Count)];
        if (remind.Chick > 0 && Random.Range(0, remind.Chick + 1) != 0)
            return;
        ShowRemind(remind.RemindMsgs[Random.Range(0, remind.RemindMsgs.Count)].RemindMessage);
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
