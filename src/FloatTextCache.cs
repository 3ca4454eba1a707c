using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// Shows short texts that float for a while and then hide. Copies of TextTemplate are made as
/// needed and reused once hidden.
/// </summary>
public class FloatTextCache : MonoBehaviour
{
    public Text TextTemplate;

    /// <summary>Seconds a text stays shown.</summary>
    public float ShowTime = 1.5f;

    private readonly List<Text> mCache = new List<Text>();

    public void ShowText(string inText)
    {
        Text text = mCache.Find(x => x != null && !x.gameObject.activeSelf);
        if (text == null)
        {
            text = Instantiate(TextTemplate, transform, false);
            mCache.Add(text);
        }
        text.transform.SetAsLastSibling();
        UIHelper.SetText(text, inText);
        UIHelper.SetActive(text, true);
        StartCoroutine(ProcessHide(text));
    }

    private IEnumerator ProcessHide(Text inText)
    {
        yield return new WaitForSeconds(ShowTime);
        UIHelper.SetActive(inText, false);
    }
}
