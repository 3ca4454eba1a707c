using UnityEngine;

/// <summary>
/// Plays a set of NGUI tweens together: the chapter title's and the boss entrance's animations.
/// With no tweens set, it takes every tween on its object and children.
/// </summary>
public class CS_TweenPlayer : MonoBehaviour
{
    public UITweener[] Tweens;

    private UITweener[] GetTweens()
    {
        if (Tweens == null || Tweens.Length == 0)
        {
            Tweens = GetComponentsInChildren<UITweener>(true);
        }

        return Tweens;
    }

    public void PlayForward()
    {
        foreach (UITweener tween in GetTweens())
        {
            if (tween != null)
                tween.PlayForward();
        }
    }

    public void PlayReverse()
    {
        foreach (UITweener tween in GetTweens())
        {
            if (tween != null)
                tween.PlayReverse();
        }
    }

    /// <summary>Puts every tween back at its start, ready to play again.</summary>
    public void ResetAll()
    {
        foreach (UITweener tween in GetTweens())
        {
            if (tween != null)
                tween.ResetToBeginning();
        }
    }
}
