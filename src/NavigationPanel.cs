/*
 * Shows a localized message followed by a run of one to three dots, rewritten every 0.3 seconds
 * while the component is enabled and stopped when it is disabled.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class NavigationPanel : BaseUiPanel
{
    public new const string Name = "UGuiPrefabs/NavigationPanel";
    public Text NavigationText;
    int DotCount;

    public override void OnBackButtonClicked()
    {
    }


    void OnEnable()
    {
        InvokeRepeating("UpdateNavigationMessage", 0f, 0.3f);
    }

    void OnDisable()
    {
        if (IsInvoking("UpdateNavigationMessage"))
        {
            CancelInvoke("UpdateNavigationMessage");
        }
    }

    void UpdateNavigationMessage()
    {
        string msg = LocalizeManager.Instance.GetMessage("NavigationPanel_MessageText");

        // DotCount cycles 1, 2, 3, 1 and so on. Each suffix is padded with spaces to three
        // characters, so the text length stays fixed.
        if (DotCount >= 3)
            DotCount = 0;

        DotCount++;

        switch (DotCount)
        {
            case 1:
                msg += ".  ";
                break;
            case 2:
                msg += ".. ";
                break;
            case 3:
                msg += "...";
                break;
        }

        NavigationText.text = msg;
    }
}
