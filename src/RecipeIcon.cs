using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// One recipe of the recipe tree: learned, learnable (its prerequisites are learned) or locked.
/// </summary>
public class RecipeIcon : MonoBehaviour
{
    public Text TextName;
    public GameObject LearnedMark;
    public GameObject CanLearnMark;
    public GameObject FocusMark;

    public RecipeData Data { get; protected set; }

    public bool Learned
    {
        get { return Data != null && Data.Learned; }
    }

    public bool CanLearn
    {
        get { return Data != null && Data.CheckCanLearn(); }
    }

    public void Refresh(RecipeData inData)
    {
        Data = inData;
        // Null data gives an empty name; otherwise Data.ItemData must not be null.
        UIHelper.SetText(TextName, Data == null ? string.Empty : Data.ItemData.Name);
        RefreshLearn();
    }

    public void RefreshLearn()
    {
        UIHelper.SetActive(LearnedMark, Learned);
        // A learned recipe hides the learnable mark even when CheckCanLearn is true.
        UIHelper.SetActive(CanLearnMark, !Learned && CanLearn);
    }

    public void SetFocus(bool inFocus)
    {
        UIHelper.SetActive(FocusMark, inFocus);
    }
}
