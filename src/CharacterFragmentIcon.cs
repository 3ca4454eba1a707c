using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Icon of one character's fragments in the fragment list: the character's name, the fragment
/// count, a hint while the fragments can be used (summon or training) and the focus mark.
/// </summary>
public class CharacterFragmentIcon : BaseChildComponent
{
    public Text TextName;
    public Text TextCount;
    public GameObject UseableHint;
    public GameObject FocusMark;

    public CharacterFragmentData FragmentData { get; protected set; }

    public void Refresh(CharacterFragmentData inData)
    {
        FragmentData = inData;
        SetData(inData);
    }

    public override void OnRefresh()
    {
        if (FragmentData == null)
        {
            return;
        }
        UIHelper.SetText(TextName, FragmentData.Info.Name);
        UIHelper.SetText(TextCount, FragmentData.FragmentCount.ToString());
        UIHelper.SetActive(UseableHint, FragmentData.Useable);
    }

    public void SetFocus(bool inFocus)
    {
        UIHelper.SetActive(FocusMark, inFocus);
    }
}
