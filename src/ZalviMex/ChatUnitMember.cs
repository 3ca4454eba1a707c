/*
 * Chat row for a member message: refreshes the time, shows the message with banned words replaced
 * and the sender's name, and shows either a friend marker or an add-friend button.
 */
using UnityEngine;
using UnityEngine.UI;

using UGui;
using DG.Tweening;
namespace ZalviMex
{
	public class ChatUnitMember : ChatUnitBase
	{
		[SerializeField]
		public Text NameText;

		[SerializeField]
		public Image IconImage;

        [SerializeField]
        public Image FriendIcon;

        [SerializeField]
        public Button ButtonAddFriend;

		public override void OnRefresh()
		{
			UpdateTime();

			string msg = BannedWordTableData.ReplaceBannedWord(ChatData.ChatMessage);
			UIHelper.SetText(MessageText, msg);
			UIHelper.SetText(NameText, ChatData.PlayerName);

			// The two controls are exclusive: friends get the marker and everyone else gets the
			// add button.
			bool isFriend = ManagerSave.Player.IsFriend(ChatData.PlayerId);
			UIHelper.SetActive(FriendIcon, isFriend);
			UIHelper.SetActive(ButtonAddFriend, !isFriend);
		}

    }
}
