using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Album page of fixed help text; Refresh shows it from its top.
/// </summary>
public class AlbumWikiPage : MonoBehaviour
{
    public ScrollRect ScrollView;

    public void Refresh()
    {
        if (ScrollView != null)
        {
            ScrollView.verticalNormalizedPosition = 1f;
        }
    }
}
