using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Horizontal paging of a ScrollRect: SnapToIndex moves the content to one page of PageCount,
/// telling OnRelease the page it goes to and OnLerpComplete when it is there (a scene wires them,
/// e.g. to MainGameBasePanel.OnRelease and OnLearpComplete).
/// </summary>
public class ScrollSnap : MonoBehaviour
{
    [Serializable]
    public class PageEvent : UnityEvent<int> { }

    public ScrollRect ScrollView;
    public int PageCount = 2;
    public float SnapTime = 0.3f;
    public PageEvent OnRelease = new PageEvent();
    public UnityEvent OnLerpComplete = new UnityEvent();

    public int CurrentIndex { get; protected set; }

    public void SnapToIndex(int inIndex)
    {
        CurrentIndex = Mathf.Clamp(inIndex, 0, Mathf.Max(0, PageCount - 1));
        OnRelease.Invoke(CurrentIndex);
        if (ScrollView == null)
        {
            OnLerpComplete.Invoke();
            return;
        }
        float target = PageCount > 1 ? (float)CurrentIndex / (PageCount - 1) : 0f;
        ScrollRect scroll = ScrollView;
        DOTween.To(() => scroll.horizontalNormalizedPosition, x => scroll.horizontalNormalizedPosition = x, target, SnapTime).OnComplete(() => OnLerpComplete.Invoke());
    }
}
