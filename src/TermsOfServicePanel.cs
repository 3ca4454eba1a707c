using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// The licence (page 0) and the customer-service terms (page 1), each a localised text.
/// </summary>
public class TermsOfServicePanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/TermsOfServicePanel";

    public Text TextTitle;
    public Text TextContent;
    public ScrollRect ScrollView;

    public void OnRefresh(int inPage)
    {
        // The keys end with the page number, e.g. page 1 reads "TermsOfServicePanel_Title1".
        UIHelper.SetText(TextTitle, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_Title" + inPage));
        UIHelper.SetText(TextContent, LocalizeManager.Instance.GetMessage("TermsOfServicePanel_Content" + inPage));
        if (ScrollView != null)
        {
            // In a ScrollRect, 1 is the top, so every page opens at its start.
            ScrollView.verticalNormalizedPosition = 1f;
        }
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
