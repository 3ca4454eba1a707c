/*
 * Drives the buy and receive buttons of a monthly card widget. Awake asks the IAP framework to
 * initialize. While the object is enabled, a repeating one-second invoke calls Refresh. Refresh
 * hides both buttons until the EditTeam tutorial is finished and the IAP manager reports itself
 * initialized, then picks Buy or Receive from the player's saved VIP state. Buying opens the shop
 * panel for the home monthly card, and receiving sends a request and refreshes when the reply
 * arrives.
 */
using UGui;
using Iap;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class MonthlyCardUi : MonoBehaviour
{
	public Button ButtonBuy;
	public Button ButtonReceive;
	public JuicyTween JuicyReceive;
	public UGui.ImageMaterialSwapRecursive BlackAndWhiteReceive;

	void Awake()
	{
		FrameworkManager.GetFramework<IapManager>().Intialize(inResult =>
		{

		});
	}

	void Start()
	{
		// Both buttons start hidden because the first Refresh only runs one second after enabling.
		UIHelper.SetActive(ButtonBuy, false);
		UIHelper.SetActive(ButtonReceive, false);
	}

	void OnEnable()
	{
		// IsInvoking() with no argument checks for any pending invoke on this behaviour, so
		// re-enabling does not stack a second repeat.
		if (IsInvoking() == false)
		{
			InvokeRepeating("OnSecondUpdate", 1f, 1f);
		}
	}

	void OnDisable()
	{
		if (IsInvoking() == true)
		{
			CancelInvoke("OnSecondUpdate");
		}
	}

	private void OnSecondUpdate()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam) == false)
		{
			UIHelper.SetActive(ButtonBuy, false);
			UIHelper.SetActive(ButtonReceive, false);

			return;
		}

		IapManager manager = FrameworkManager.GetFramework<IapManager>();
		if (manager.IsInitialized == false)
		{
			UIHelper.SetActive(ButtonBuy, false);
			UIHelper.SetActive(ButtonReceive, false);

			return;
		}

		bool isBought = ManagerSave.Player.VipInfo.IsAnyMonthly();
		bool isReceiveable = ManagerSave.Player.VipInfo.IsAllowReceive();

		ShopProduct monthlyCard = IapProductHelper.GetHomeMonthlyCard();

		// Buy shows only when nothing is bought and a product exists. Receive shows whenever a
		// card is bought, but it is clickable, animated and in colour only while receiving is
		// allowed.
		UIHelper.SetActive(ButtonBuy, isBought == false && monthlyCard != null);
		UIHelper.SetActive(ButtonReceive, isBought == true);

		UIHelper.SetInteractable(ButtonReceive, isReceiveable);

		UIHelper.SetEnable(JuicyReceive, isReceiveable);
		BlackAndWhiteReceive.Active = isReceiveable == false;
	}

	public void OnButtonBuyClicked()
	{
		UIAudioHelper.Play(eAudioType.Enter);

		ShopProduct monthly = IapProductHelper.GetHomeMonthlyCard();

		if (monthly == null)
		{
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning,
			LocalizeManager.Instance.GetMessage("MonthlyCardNotFound"));

			return;
		}

		ShopMonthlyPanel panel = CanvasControl.Instance.ShowPanel<ShopMonthlyPanel>("UGuiPrefabs/ShopMonthlyPanel");
		if (panel != null)
		{
			panel.Refresh(monthly, false);
		}
	}

	public void OnButtonReceiveClicked()
	{
		UIAudioHelper.Play(eAudioType.Enter);

		// The reply's result is not inspected; the widget simply refreshes from saved state.
		ManagerConnect.Iap.RequestMonthlyReceive(0, (inResult, inResponse) =>
		{
			Refresh();
		});
	}
}
