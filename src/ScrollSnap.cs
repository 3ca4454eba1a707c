using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Horizontal paging of a ScrollRect: SnapToIndex moves the content to one page of PageCount.
/// </summary>
public class ScrollSnap : MonoBehaviour
{
    public ScrollRect ScrollView;
    public int PageCount = 2;
    public float SnapTime = 0.3f;

    public int CurrentIndex { get; protected set; }

    public void SnapToIndex(int inIndex)
    {
        CurrentIndex = Mathf.Clamp(inIndex, 0, Mathf.Max(0, PageCount - 1));
        if (ScrollView == null)
        {
            return;
        }
        float target = PageCount > 1 ? (float)CurrentIndex / (PageCount - 1) : 0f;
        ScrollRect scroll = ScrollView;
        DOTween.To(() => scroll.horizontalNormalizedPosition, x => scroll.horizontalNormalizedPosition = x, target, SnapTime);
    }
}
