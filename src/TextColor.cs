using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// Colours the Text beside it with one of the shared text colours of ColorSetting: the normal
/// colour, or the force colour while UseForceColor is on.
/// </summary>
public class TextColor : MonoBehaviour
{
    [ZalviMex.TextColorMenu("")]
    public int NormalColor;

    [ZalviMex.TextColorMenu("")]
    public int ForceColor;

    private bool _useForceColor;

    public bool UseForceColor
    {
        get { return _useForceColor; }
        set
        {
            _useForceColor = value;
            Apply();
        }
    }

    void Awake()
    {
        Apply();
    }

    private void Apply()
    {
        UIHelper.SetColor(GetComponent<Text>(), ZalviMex.ColorSetting.Instance.GetTextColor(_useForceColor ? ForceColor : NormalColor));
    }
}
