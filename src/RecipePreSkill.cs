using UGui;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One prerequisite slot of the recipe info: the name of the recipe needed first and whether it
/// is learned; hidden when there is none.
/// </summary>
public class RecipePreSkill : MonoBehaviour
{
    public Text TextName;
    public GameObject LearnedMark;

    public void Refresh(RecipeData inData)
    {
        UIHelper.SetActive(gameObject, inData != null);
        if (inData == null)
            return;

        UIHelper.SetText(TextName, inData.ItemData.Name);
        UIHelper.SetActive(LearnedMark, inData.Learned);
    }
}
