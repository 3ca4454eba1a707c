using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UGui;

/// <summary>
/// A number shown in a Text (thousands separated). UpdateNumber counts up or down to the new
/// value over CountTime; SetNumber shows it at once.
/// </summary>
public class CountNumberUI : MonoBehaviour
{
    public Text TextNumber;
    public float CountTime = 0.5f;

    public int Number { get; protected set; }

    private Tweener _tweener;

    public void SetNumber(int inNumber)
    {
        StopCount();
        Number = inNumber;
        RefreshText(inNumber);
    }

    public void UpdateNumber(int inNumber)
    {
        StopCount();
        int from = Number;
        Number = inNumber;
        if (from == inNumber || CountTime <= 0f)
        {
            RefreshText(inNumber);
            return;
        }
        float shown = from;
        _tweener = DOTween.To(() => shown, x => { shown = x; RefreshText(Mathf.RoundToInt(x)); }, inNumber, CountTime);
    }

    /// <summary>
    /// Writes inNumber in the Text without changing Number.
    /// </summary>
    public void RefreshText(int inNumber)
    {
        UIHelper.SetText(TextNumber, string.Format("{0:N0}", inNumber));
    }

    private void StopCount()
    {
        if (_tweener != null)
        {
            _tweener.Kill();
            _tweener = null;
        }
    }

    void OnDisable()
    {
        StopCount();
        RefreshText(Number);
    }
}
