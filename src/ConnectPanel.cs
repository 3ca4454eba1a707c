/*
 * Panel that exposes its prefab name; its back-button override ignores the press.
 */
using UGui;

public class ConnectPanel : BaseUiPanel
{
    public const string Name = "UGuiPrefabs/ConnectPanel";

    public override void OnBackButtonClicked()
    {
    }
}
