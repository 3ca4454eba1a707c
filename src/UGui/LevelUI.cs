/*
 * Shows a level either as "level / max" or as "Max" once the level reaches the cap. The slash and
 * max text are turned on or off to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class LevelUI : MonoBehaviour
    {
        public Text LabelLv;

        public Text TextLevel;

        public Text LabelSlash;

        public Text TextMaxLevel;

        public bool MaxLevelUseForceColor;

        public void Refresh(int inLevel, int inMaxLevel = 0)
        {
            // With the default inMaxLevel of 0, any level of 0 or more takes this branch; for
            // example, Refresh(5) shows "Max".
            if (inLevel >= inMaxLevel)
            {
                UIHelper.SetActive(LabelSlash, false);
                UIHelper.SetActive(TextMaxLevel, false);
                UIHelper.SetText(TextLevel, "Max");
                // MaxLevelUseForceColor decides whether the label and level text take the forced
                // color at max. Below max, both always have it cleared.
                UIHelper.SetForceColor(LabelLv, MaxLevelUseForceColor);
                UIHelper.SetForceColor(TextLevel, MaxLevelUseForceColor);
            }
            else
            {
                // Refresh(3, 10) shows 3, the slash and 10. The slash and max text stay hidden
                // only when inMaxLevel is 0 or less while inLevel is still below it.
                UIHelper.SetActive(LabelSlash, inMaxLevel > 0);
                UIHelper.SetActive(TextMaxLevel, inMaxLevel > 0);
                UIHelper.SetText(TextLevel, inLevel.ToString());
                UIHelper.SetText(TextMaxLevel, inMaxLevel.ToString());
                UIHelper.SetForceColor(LabelLv, false);
                UIHelper.SetForceColor(TextLevel, false);
            }
        }
    }
}
