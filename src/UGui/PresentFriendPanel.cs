/*
 * Shows a popup for choosing a friend to receive a character or skin present. Refresh stores the
 * present type, cost and callback, then asks for the player's friend list; the icons are rebuilt
 * when that request calls back into RefreshFriendList. Clicking an icon opens a confirmation
 * message box, and confirming closes the panel and reports true with the chosen player ID. The
 * close button reports false with an empty ID. Callback is only set in Refresh, so Refresh must
 * run before any click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	/// <summary>
	/// 선물 보낼 친구 선택 팝업.
	/// </summary>
	public class PresentFriendPanel : BaseUiPanel
	{
		public const string	Name = "UGuiPrefabs/PresentFriendPanel";

		// 인스펙터.
		public FriendInfoUI IconPrefab;
		public GridLayoutGroup Container;
		public Text TextNoFriend;

		// 멤버 변수.
		protected Action<bool, string> Callback;

		#region 프로퍼티

		public List<FriendInfoData> Datas
		{
			get;
			protected set;
		}

		public List<FriendInfoUI> Icons
		{
			get;
			protected set;
		}

		public EPresentType PresentType
		{
			get;
			protected set;
		}

		public string Cost
		{
			get;
			protected set;
		}

		#endregion // 프로퍼티

		// 팝업 갱신.
		public void Refresh(EPresentType inPresentType, string inCost, Action<bool, string> inCallback)
		{
			PresentType = inPresentType;
			Cost = inCost;
			Callback = inCallback;
			// Icons are requested with a count of 0 before the friend request. RefreshFriendList
			// asks again with the real count once the data is in.
			Icons = Container.gameObject.GetComponentsInChildren<FriendInfoUI>(IconPrefab, 0);

			// 친구 요청.
			ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.MyFriend, RefreshFriendList);
		}

		// 친구 목록 갱신.
		protected void RefreshFriendList()
		{
			// 친구를 불러옴.
			Datas = ManagerSave.Player.GetPlayerFriends((int)FriendInfoPanel.eFriendInfoPage.MyFriend);
			// Datas comes from save data, not from the request's arguments. The loop below reads
			// Datas at each icon index.
			Icons = Container.gameObject.GetComponentsInChildren<FriendInfoUI>(IconPrefab, Datas.Count);

			UIHelper.SetActive(TextNoFriend, (Datas.Count == 0));

			// 갱신.
			for (int i = 0; i < Icons.Count; ++i)
			{
				FriendInfoUI icon = Icons[i];
				FriendInfoData data = Datas[i];

				icon.Refresh(data, null, null);
			}
		}

		// 아이콘 클릭.
		public void OnIconClicked(FriendInfoUI inIcon)
		{
			if (inIcon == null || inIcon.InfoData == null)
			{
				return;
			}

			UIAudioHelper.Play(eAudioType.Enter);

			// 메시지 박스.
			string format = LocalizeManager.Instance.GetMessage(PresentType == EPresentType.Character ? "Question_CharacterPresent" : "Question_SkinPresent");
			// The format arguments are {0} the cost, {1} the friend's name and {2} the player's
			// RealCrystal value.
			string message = string.Format(format, Cost, inIcon.InfoData.PlayerName, ManagerSave.Player.RealCrystal);

			MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, message, (bool inResult) =>
				{
					if (inResult == false)
					{
						return;
					}

					DoClose(true, inIcon.InfoData.PlayerID);
				});
		}

		// 버튼 클릭.
		// 취소.
		public void OnButtonCloseClicked()
		{
			DoClose(false, string.Empty);
		}

		#region 기능

		// 닫기.
		protected void DoClose(bool inResult, string inPlayerId)
		{
			// The panel closes before Callback runs. When Callback is null, the panel simply
			// closes.
			ClosePanel(null);

			if (Callback != null)
			{
				Callback(inResult, inPlayerId);
			}
		}

		#endregion // 기능
	}
}
