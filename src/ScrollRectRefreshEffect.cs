using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Plays the refresh effect of a list: the ScrollRect goes back to its start and its content
/// fades in.
/// </summary>
public class ScrollRectRefreshEffect : MonoBehaviour
{
    public ScrollRect ScrollView;
    public CanvasGroup ContentGroup;
    public float FadeTime = 0.3f;

    public void Refresh()
    {
        if (ScrollView != null)
        {
            ScrollView.verticalNormalizedPosition = 1f;
            ScrollView.horizontalNormalizedPosition = 0f;
        }
        if (ContentGroup != null)
        {
            ContentGroup.alpha = 0f;
            ContentGroup.DOFade(1f, FadeTime);
        }
    }
}
