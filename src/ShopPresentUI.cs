/*
 * Drives a gift button for one shop product. Refresh hides the button when the gift switch for its
 * PresentType is locked or no product is given. Otherwise it looks up the gift product by a
 * platform-specific id and shows the button only if that lookup succeeds. A click opens a friend
 * picker, and a confirmed friend leads to a crystal check, a server gift request and a success
 * message naming the recipient.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Util;
using static ManagerConnect;
using UGui;

public class ShopPresentUI : MonoBehaviour
{
	#region cache

	public Button ButtonPresent;

	public Text TextCost;

	public Image ImageIapCheck;

	public EPresentType PresentType;

	#endregion

	public ShopProduct Data { get; protected set; }

	public ShopProduct PresentData { get; protected set; }

	public UnityEngine.Purchasing.Product PresentProduct { get; protected set; }

	public int PresentId { get; protected set; }

	/// <summary>
	/// A locked switch returns before PresentId and PresentData are reassigned, so both keep the
	/// values from an earlier Refresh.
	/// </summary>
	public void Refresh(ShopProduct inProduct)
	{
		Data = inProduct;

		UIHelper.SetActive(ImageIapCheck, false);

		if(PresentType == EPresentType.Character)
		{
			if(SystemSwitchHelper.IsLock(eSystemSwitchType.GiftPet))
			{
				UIHelper.SetActive(ButtonPresent, false);
				return;
			}
		}
		else if(PresentType == EPresentType.Skin)
		{
			if(SystemSwitchHelper.IsLock(eSystemSwitchType.GiftCosplay))
			{
				UIHelper.SetActive(ButtonPresent, false);
				return;
			}
		}

		if(Data == null)
		{
			UIHelper.SetActive(ButtonPresent, false);
			return;
		}

		Iap.IapManager iapMgr = FrameworkManager.GetFramework<Iap.IapManager>();

		// The gift id depends on the active store platform, so one product can map to different
		// gift ids.
		PresentId = Data.GetPresentId(iapMgr.IapAgent.Platform);

		PresentData = iapMgr.IapProducts.Find(x => x.Id == PresentId);

		UIHelper.SetActive(ButtonPresent, PresentData != null);

		UIHelper.SetText(TextCost, string.Empty);
	}

	public void OnButtonPresentClicked()
	{
		UIAudioHelper.Play(eAudioType.Enter);

		PresentFriendPanel panel = CanvasControl.Instance.ShowPanel<PresentFriendPanel>("UGuiPrefabs/PresentFriendPanel");
		if(panel != null)
		{
			// The friend panel is shown the gift product's price, which DoPresent charges.
			panel.Refresh(PresentType, PresentData.Price.ToString(), OnFriendSelected);
		}
	}

	protected void OnFriendSelected(bool inResult, string inFriendId)
	{
		if(!inResult)
		{
			return;
		}
		DoPresent(inFriendId);
	}
			
	protected void DoPresent(string inFriendId)
	{
		// Kept in a field because the server callback below reads it later to name the recipient.
		presentFriendId = inFriendId;

		// The price is rounded up before the check. A price of 9.5 needs 10 crystals, so a player
		// holding 9 gets the not-enough message and no request is sent.
		var cost = Mathf.CeilToInt(PresentData.Price);
		if(ManagerSave.Player.RealCrystal < cost)
		{
			MessageBoxHelper.CrystalNotEnougth();
			return;
		}

		Iap.IapManager iapMgr = FrameworkManager.GetFramework<Iap.IapManager>();
		Friend.RequestPresentToFriend(presentFriendId, PresentData.Id, iapMgr.IapAgent.Platform, (ret, response) => 
		{
			if(!ret)
			{
				return;
			}

			// If the friend is not in the saved friend list, the message shows the raw friend id
			// instead of a name.
			FriendInfoData friend = ManagerSave.Player.GetFriend(presentFriendId);
			string message = string.Format(
				LocalizeManager.Instance.GetMessage("SendGiftSuccessMessage"),
				friend == null ? presentFriendId : friend.PlayerName);
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, message);
		});
	}

	protected void OnIapCheckDone(bool inResult)
	{
	}

	#region switch helper

	bool bShopBGMMute;
	string presentFriendId;

	#endregion
}
