using System;
using System.Collections.Generic;
using Util;

namespace ZalviMex.NetworkData
{
	[Serializable]
	public class ChatNetworkData
	{
		public int sno;
		public int kind;
		public string time;
		public string msg;
		public string player_id;
		public string player_name;
		public ResponsePlayerAvatar info;
		public ChatNetworkData() { }
		/// <summary>
		/// Builds a chat row from a guild news entry. kind must be assigned before msg, because
		/// ChatKind reads it. News rows take the formatted news text and get no avatar; other kinds
		/// take parm_2 as the message and parm_3 parsed as the avatar.
		/// </summary>
		public ChatNetworkData(GuildNews inGuild)
		{
			sno = inGuild.sid;
			kind = inGuild.kind;
			time = inGuild.time;
			msg = ChatKind == eChatKind.News ? inGuild.DisplayNews : inGuild.ChatMessage;
			player_id = inGuild.PlayerId;
			player_name = inGuild.PlayerName;
			if(ChatKind != eChatKind.News) info = inGuild.PlayerAvatar;
		}
		public int ChatNumber
		{
			get { return sno; }
		}

		public DateTime MessageTime
		{
			get
			{
				return DateTimeHelper.GetDateTime(time);
			}
		}
		
		public string ChatMessage
		{
			get
			{
				return msg;
			}
		}

		public string PlayerName
		{
			get { return player_name; }
		}

		public string PlayerId
		{
			get { return player_id; }
		}

		/// <summary>
		/// Never returns null; a missing avatar is replaced once by an empty one.
		/// </summary>
		public ResponsePlayerAvatar AvatarInfo
		{
			get
			{
				return info ?? (info = new ResponsePlayerAvatar());
			}
		}

		public eChatKind ChatKind
		{
			get
			{
				return (eChatKind)kind;
			}
		}

		/// <summary>
		/// Compares against the logged-in player's ID, so it depends on the current session.
		/// </summary>
		public bool IsPlayerChat
		{
			get
			{
				return PlayerId == ManagerSave.Player.PlayerID;
			}
		}
	}

	/// <summary>
	/// Response chat text news data.
	/// </summary>
	[Serializable]
	public class ResponseNewsTicker
	{
		public List<NewsTickerData> info;
		public int last_sno;
		/// <summary>
		/// Builds a new list on each read, dropping entries with a null or empty message.
		/// </summary>
		public List<string> NewsList
		{
			get
			{
				List<string> Result = new List<string>();
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						string Temp = info[i].msg;
						if (string.IsNullOrEmpty(Temp)) continue;
						Result.Add(info[i].msg);
					}
					
				}
				return Result;
			}
		}
	}

	/// <summary>
	/// Server ticker news data.
	/// </summary>
	[Serializable]
	public class NewsTickerData
	{
		public int sno; //段落
		public string msg; // 文字內容
		public long time;
	}

	/// <summary>
	/// Response world chat data respone 
	/// </summary>
	[Serializable]
	public class ResponseWorldChatData
	{
		/// <summary>
		/// The error code result , check ok or not.
		/// </summary>
		public NetworkError error;
		/// <summary>
		/// The chats info.
		/// </summary>
		public List<ChatNetworkData> chats;
		/// <summary>
		/// The last world chat serial number.
		/// </summary>
		public int last_sno;
		/// <summary>
		///  The last news serial number.
		/// </summary>
		public int sys_last_sno;

		/// <summary>
		/// Gets the chat list.
		/// </summary>
		/// <value>The chat list.</value>
		public List<ChatNetworkData> ChatList
		{
			// Never null; a missing list is replaced by an empty one that is kept.
			get
			{
				return chats ?? (chats = new List<ChatNetworkData>());
			}
		}

		/// <summary>
		/// Gets the last world serail number.
		/// </summary>
		/// <value>The last world serail number.</value>
		public int LastWorldSerailNumber
		{

			get
			{
				return last_sno;
			}
		}

		/// <summary>
		/// Gets the last news serial number.
		/// </summary>
		/// <value>The last news serial number.</value>
		public int LastNewsSerialNumber
		{
			get
			{
				return sys_last_sno;
			}
		}
	}

	/// <summary>
	/// 回應結果
	/// </summary>
	[Serializable]
	public class ResponseChatData
	{
		/// <summary>
		/// 結果錯誤代碼
		/// </summary>
		public NetworkError error;
		/// <summary>
		/// 訊息發送時間
		/// </summary>
		public string time;
		/// <summary>
		/// 訊息編號
		/// </summary>
		public int sno;
	}

	/// <summary>
	/// 與好友交談內容結構
	/// </summary>
	[Serializable]
	public class ResponseFriendChatData
	{
		public NetworkError error;// 結果錯誤代碼
		public List<ChatNetworkData> chats;// 最新的聊天紀錄
		public int last_sno;// 最後的訊息編號

		/// <summary>
		/// Gets the chat list.
		/// </summary>
		/// <value>The chat list.</value>
		public List<ChatNetworkData> ChatList
		{
			get
			{
				return chats ?? (chats = new List<ChatNetworkData>());
			}
		}

		/// <summary>
		/// Gets the last world serail number.
		/// </summary>
		/// <value>The last world serail number.</value>
		public int LastSerailNumber
		{

			get
			{
				return last_sno;
			}
		}

		/// <summary>
		/// Forces every loaded row to FriendChat whatever kind the server sent, so display code
		/// treats them as friend messages.
		/// </summary>
		public void RefreshToChatKind()
		{
			List<ChatNetworkData> LS = ChatList;
			for (int i = 0; i < LS.Count; i++)
			{
				LS[i].kind = (int)eChatKind.FriendChat;
			}
		}
	}

	/// <summary>
	/// 收到的好友新聊天結構
	/// </summary>
	[Serializable]
	public class ResponseNewFriendChat
	{
		public NetworkError error;// 結果錯誤代碼
		public List<string> newChats;// 新聊天者, 好友名稱
		public List<string> NewChat
		{
			get
			{
				return newChats ?? (newChats = new List<string>());
			}
		}

		/// <summary>
		/// Reading this creates the list when it is missing.
		/// </summary>
		public bool HaveChat
		{
			get
			{
				return NewChat.Count > 0;
			}
		}

	}
}
