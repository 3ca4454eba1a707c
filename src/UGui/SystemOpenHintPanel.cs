/*
 * Announces a newly unlocked feature. Refresh takes a 1-based type number: the icon variant is the
 * type minus one and the text uses the matching localization key, so type 3 uses variant 2 and
 * SystemOpenHintInfo_3. It then restarts the tween and hides the close button. The tutorial button
 * resets the event cache before switching to the main game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;
using Action = System.Action;
using DG.Tweening;

namespace UGui
{
    /// <summary>
    /// Class <c>SystemOpenHintPanel</c> To remind after character level up
	/// means one function unlocked.
    /// </summary>
    public class SystemOpenHintPanel : BaseUiPanel
    {
		#region Constants

		public const string Name = "UGuiPrefabs/SystemOpenHintPanel";
		#endregion

		#region member
		public Text SystemOpenInfoText;
		public Image SystemIconImage;
		public EnumIcon SystemEnumIcon;
		public DOTweenAnimation tweencontrol;
	    public Button ButtonClose;
        #endregion

		#region method
		public void Refresh(int systemopentype)
		{
			UIHelper.SetEnum(SystemEnumIcon, systemopentype - 1);
			string textId = "SystemOpenHintInfo_" + systemopentype;
			UIHelper.SetText(SystemOpenInfoText, LocalizeManager.Instance.GetMessage(textId));
            SystemIconImage.SetNativeSize();
			tweencontrol.DORestart();

			UIHelper.SetActive(ButtonClose, false);
		}
		public void OnGoSystemTutorialClicked()
		{

			ManagerTempInfo.Temp.EventCache.Init();
			ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
		}
	    public void OnButtonCloseClicked()
	    {
			OnClosePanel();
	    }
		private void OnClosePanel()
		{
			ClosePanel(null);
		}

		#endregion
	}
}
