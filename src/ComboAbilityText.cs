using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// One line of a bonding combo's ability (TeamAbility.Display), dimmed while the team has not
/// reached it.
/// </summary>
public class ComboAbilityText : MonoBehaviour
{
    public Text TextAbility;
    public TextColor AbilityColor;

    public void SetText(string inText)
    {
        UIHelper.SetText(TextAbility, inText);
    }

    /// <summary>
    /// Shows the line in the force colour while the ability is not reached.
    /// </summary>
    public void SetReached(bool inReached)
    {
        if (AbilityColor != null)
        {
            AbilityColor.UseForceColor = !inReached;
        }
    }
}
