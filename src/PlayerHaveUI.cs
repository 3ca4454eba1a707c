/*
 * Shows how much of one currency, ticket or character fragment the player owns, as an icon and a
 * count. Callers build an OwnerKindParam, either from an owner kind and id or from a cost kind,
 * and pass it to Refresh. Refresh reads the count from the saved player state or from TicketUI and
 * fills the text, while Show turns the whole widget on or off. The fragment case swaps the generic
 * icon for a fragment root with its own join-type icon and character sprite.
 */
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHaveUI : MonoBehaviour {

	public class OwnerKindParam {
		public E_OwnerKind Kind = E_OwnerKind.None;
		public int Id = 0;

		public OwnerKindParam() {}
		public OwnerKindParam(E_OwnerKind inKind, int inId) {
			Kind = inKind;
			Id = inId;
		}

		/// <summary>
		/// Maps a cost kind onto an owner kind. Any cost kind other than Crystal or FriendCoin
		/// falls back to Coin, and Id stays 0.
		/// </summary>
		public OwnerKindParam(E_CostKind inKind) {
			Id = 0;
			switch (inKind) {
				case E_CostKind.Crystal:
					Kind = E_OwnerKind.Crystal;
					break;
				case E_CostKind.FriendCoin:
					Kind = E_OwnerKind.FriendCoin;
					break;
				default:
					Kind = E_OwnerKind.Coin;
					break;
			}
		}
	}


	public EnumIcon OwnerKindIcon;
	public Image ImageIcon;

	public Text TextPlayerHave;
	public Text LabelPlayerHave;

	public Image ImageBg;

	// 碎片相關：
	public GameObject FragmentRoot;
	public EnumIcon IconFragment;
	public Image ImageFragment;

	public void Refresh(OwnerKindParam inParam)
	{
		if (inParam == null) {
			Show(false);
			return;
		}

		// The icon is set before the switch, but kinds with no case fall into the default branch,
		// which hides the whole widget again.
		UIHelper.SetEnum(OwnerKindIcon, (int)inParam.Kind);

		Show(true);
		// Show(true) also turns the fragment root on, so it is hidden here again. Only the
		// CharacterFragment case shows it.
		UIHelper.SetActive(FragmentRoot, false);

		switch(inParam.Kind)
		{
			case E_OwnerKind.Coin:
				UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCoin));
				break;
			case E_OwnerKind.Crystal:
				UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCrystal));
				break;
			case E_OwnerKind.CreativePoint:
				UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.PlayerCreative));
				break;
			case E_OwnerKind.Biscuit:
				// Biscuit is printed with plain formatting, without the N0 group separators used
				// by the other counts.
				UIHelper.SetText(TextPlayerHave, string.Format("{0}", ManagerSave.Player.PlayerBiscuit));
				break;
			case E_OwnerKind.FriendCoin:
				UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", ManagerSave.Player.FriendCoin));
				break;
			case E_OwnerKind.CharacterFragment:
				int own = 0;
				// When the player has no entry for this character, own stays 0.
				var chaFragData = ManagerSave.Player.CharacterFragments.Find(x => x.character_id == inParam.Id);
				if (chaFragData != null)
					own = chaFragData.character_count;

				var chaRefData = ManagerData.GameData.GetCharacter(inParam.Id);

				// The fragment display replaces the generic owner-kind icon rather than sitting
				// beside it.
				UIHelper.SetActive(OwnerKindIcon, false);
				UIHelper.SetActive(FragmentRoot, true);
				UIHelper.SetText(TextPlayerHave, own.ToString());
				UIHelper.SetEnum(IconFragment, (int)chaRefData.JoinType);

				ManagerBundle.GameBundle.GetSpriteAsync(chaRefData.IconID, E_BundleKind.Icon_Characters, ImageFragment);
				break;
			case E_OwnerKind.Ticket:
				var t = ManagerData.GameData.GetTicket(inParam.Id);
				// The ticket count comes from TicketUI, not from a field on the saved player.
				int count = TicketUI.ClientTicketCount(inParam.Id);

				ManagerBundle.GameBundle.GetSpriteAsync(t.IconId, E_BundleKind.Icon_Tickets, ImageIcon);
				UIHelper.SetText(TextPlayerHave, string.Format("{0:N0}", count));
				break;
			default:
				Show(false);
				break;
		}
	}

	protected void Show(bool inOnOff)
	{
		UIHelper.SetActive(OwnerKindIcon, inOnOff);
		UIHelper.SetActive(TextPlayerHave, inOnOff);
		UIHelper.SetActive(LabelPlayerHave, inOnOff);
		UIHelper.SetActive(ImageBg, inOnOff);
		UIHelper.SetActive(FragmentRoot, inOnOff);
	}

}
