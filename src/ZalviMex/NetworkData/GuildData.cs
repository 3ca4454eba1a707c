/*
 * Holds guild data exchanged with the server and builds the display text for it. GuildNetworkData
 * describes one guild and formats its member count and announcement; setting MemberCount also
 * broadcasts the new count through RenewManager. PlayerGuildData holds the player's own guild,
 * pending join applications and research timers, which it compares with
 * DateTimeHelper.DateTimeNow. GuildNews turns a server news or chat record into localized text by
 * filling format slots from its four string parameters. The Response types wrap lists of these
 * records together with a NetworkError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace ZalviMex.NetworkData
{
	[Serializable]
	public class GuildNetworkData
	{
		/// <summary>
		/// Max the member contain leader.
		/// </summary>
		public const int MaxMember = 20;
		/// <summary>
		/// Max the length of the announce. (UTF-8)
		/// </summary>
		public const int MaxAnnounceLength = 200;

		/// <summary>
		/// Filled as current/maximum by DisplayCount, so 12 members give "12/20".
		/// </summary>
		public const string GuildNumberDisplay = "{0}/{1}";

		public string HonorMember;// 最近的一位成員名稱
		public string createtime;// 設立日期
		public string cute_name;// 名稱
		public string leader_name;// 會長玩家名稱
		public string leader_uuid;// 會長玩家ID
		public int cute_id;// 類別編號
		public int cute_lv;
		public int flag_type;// 旗幟主軸
		public int flag_color;// 旗幟顏色
		public int member_count;// 成員數
		public string announce_message; // 公會公告
		public string last_edit_announce_time; //最後編輯公告時間

		public string CuteName
		{
			get { return cute_name; }
		}

		public string LeaderName
		{
			get { return leader_name; }
		}

		public string LeaderUuid
		{
			get { return leader_uuid; }
		}

		public int Uuid
		{
			get { return cute_id; }
		}

		public int MemberCount
		{
			get { return member_count; }
			// Only this setter notifies receivers; assigning member_count directly sends nothing.
			set
			{
				member_count = value;
				RenewMemberCount();
			}
		}

		public int FlagType
		{
			get { return flag_type; }
		}

		public int FlagColor
		{
			get { return flag_color; }
		}

		public bool IsFull
		{
			// True at 20 or more members, a limit that includes the leader.
			get { return MemberCount >= MaxMember; }
		}

		public string DisplayHonor
		{
			get
			{
				return string.IsNullOrEmpty(HonorMember) ? "--" : HonorMember;
			}
		}

		public string DisplayAnnounce
		{
			get
			{
				return string.IsNullOrEmpty(announce_message) ? LocalizeManager.Instance.GetMessage("GuildPanel_DefaultAnnounce") : announce_message;
			}
		}

		public string DisplayCount
		{
			get
			{
				return string.Format(GuildNumberDisplay, MemberCount, MaxMember);
			}
		}

		public void RenewMemberCount()
		{
			// Sends both the formatted text and the raw count under the "RenewMemberCount" key, so
			// a receiver can show either one.
			FrameworkManager.GetFramework<RenewManager>().SendRenewData("RenewMemberCount", new RenewData()
			{
				TextString = DisplayCount,
				UpdateNumber = this.MemberCount
			});
		}

		/// <summary>
		/// Determines whether instance is announce new or not.
		/// </summary>
		/// <returns><c>true</c> if this instance is new announce; otherwise, <c>false</c>.</returns>
		public bool IsAnnounceNew
		{
			get
			{
				// Reading this property has a side effect: it compares the server's last edit time
				// with the one stored locally and then stores the server time. An announcement
				// therefore counts as new only on the first read after it changes. An empty time
				// on either side becomes default(DateTime), so any edit compares as newer than an
				// empty stored value.
				string Res_LastEdit = PlayerPrefs.GetString("last_edit_announce_time", string.Empty);
				DateTime ServerLast = string.IsNullOrEmpty(this.last_edit_announce_time) ? default(DateTime) : Convert.ToDateTime(this.last_edit_announce_time);
				DateTime LocalLast = string.IsNullOrEmpty(Res_LastEdit) ? default(DateTime) : Convert.ToDateTime(Res_LastEdit);
				PlayerPrefs.SetString("last_edit_announce_time", this.last_edit_announce_time);
				return LocalLast < ServerLast;
			}
		}

		public int GuildLevel
		{
			get { return Mathf.Clamp(1, cute_lv, cute_lv); }
		}
	}

	[Serializable]
	public class PlayerGuildData
	{
		public GuildNetworkData MyGuild;
		public GuildNetworkData RegisterGuild;
		public eGuildMemberClass ClassType;
		public List<int> apply_join_list;// 接受申請加入的公會清單
		public string re_reward_time;// 可獲取公會研究報酬時間
		public string re_product_time;// 可投研究時間
		public bool register_tips;// 公會出現異常注意事項

		/// <summary>
		/// GuildUuid and GuildName read MyGuild without a null check, so check HaveGuild first when
		/// no guild may be loaded.
		/// </summary>
		public int GuildUuid
		{
			get { return MyGuild.Uuid; }
		}

		public string GuildName
		{
			get
			{
				return MyGuild.CuteName;
			}
		}

		public bool HaveGuild
		{
			// A guild whose Uuid is 0 counts as no guild.
			get { return MyGuild != null && MyGuild.Uuid != 0; }
		}

		public List<int> ApplyJoinList
		{
			// The list is created on first use, so the apply helpers below never see null.
			get { return apply_join_list ?? (apply_join_list = new List<int>()); }
		}

		public void AddApply(int inGuildUuid)
		{
			// Adds without checking for duplicates; RemoveApply then removes only the first
			// matching entry.
			ApplyJoinList.Add(inGuildUuid);
		}

		public void RemoveApply(int inGuildUuid)
		{
			ApplyJoinList.Remove(inGuildUuid);
		}

		public void ClearApply()
		{
			ApplyJoinList.Clear();
		}

		public bool IsAlreadyApply(int inGuildUuid)
		{
			return ApplyJoinList.Exists(x => x == inGuildUuid);
		}

		/// <summary>
		/// Gets the reward time.
		/// </summary>
		/// <value>The reward time.</value>
		public DateTime RewardTime
		{
			get
			{
				return DateTimeHelper.GetDateTime(re_reward_time);
			}
		}

		/// <summary>
		/// Gets the invest time.
		/// </summary>
		/// <value>The invest time.</value>
		public DateTime InvestTime
		{
			get
			{
				return DateTimeHelper.GetDateTime(re_product_time);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance can get reward.
		/// </summary>
		/// <value><c>true</c> if this instance can get reward; otherwise, <c>false</c>.</value>
		public bool CanGetReward
		{
			// The current time must be strictly later than the stored time, so at the exact moment
			// this is still false.
			get { return DateTimeHelper.DateTimeNow > RewardTime; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can invest.
		/// </summary>
		/// <value><c>true</c> if this instance can invest; otherwise, <c>false</c>.</value>
		public bool CanInvest
		{
			get { return DateTimeHelper.DateTimeNow > InvestTime; }
		}
	}

	[Serializable]
	public class GuildMemberInfo
	{
		public string player_id; // 玩家ID
		public int member_lv;// 公會階級 0:一般 1:幹部 2:公會長
		public int donation;// 捐贈度
		public SimplePlayerInfo playerinfo; // 玩家資訊
		public SimpleCharacterInfo character;//角色資料
		public SimpleEquipInfo equip;//裝備情報
		public eGuildMemberClass ClassType
		{
			get { return (eGuildMemberClass)member_lv; }
		}
		/// <summary>
		/// Each Its* getter creates and keeps an empty object when the server sent none, so
		/// LoginTime and Level need no null check.
		/// </summary>
		public SimplePlayerInfo ItsPlayerInfo
		{
			get
			{
				return playerinfo ?? (playerinfo = new SimplePlayerInfo());
			}
		}

		public SimpleCharacterInfo ItsCharacter
		{
			get
			{
				return character ?? (character = new SimpleCharacterInfo());
			}
		}

		public SimpleEquipInfo ItsEquip
		{
			get
			{
				return equip ?? (equip = new SimpleEquipInfo());
			}
		}

		public int Class
		{
			get { return member_lv; }
		}

		public DateTime LoginTime
		{
			// The string is parsed again with Convert.ToDateTime on every read, and that call
			// throws on a string it cannot parse.
			get { return Convert.ToDateTime(ItsPlayerInfo.player_logintime); }
		}

		public int Level
		{
			get { return ItsCharacter.character_level; }
		}

		public int Donation
		{
			get { return donation; }
		}
	}

	[Serializable]
	public class GuildNews
	{
		public int type;// 新聞類別
		public string parm_0;// 參數1
		public string parm_1;// 參數2
		public string parm_2;// 參數3
		public string parm_3;// 參數4
		public int sid;// 流水號
		public int kind;// 0.系統新聞 2.私聊  3.公會私聊
		public string time;// 時間

		public eGuildNewsType NewsType
		{
			get { return (eGuildNewsType)type; }
		}

		public string DisplayNews
		{
			get
			{
				string News = string.Empty;
				// The key is "GuildPanel_News" plus the enum name of the news type. The localized
				// text then serves as a format string whose slots the cases below fill.
				News = LocalizeManager.Instance.GetMessage("GuildPanel_News" + NewsType);
				switch (NewsType)
				{
					case eGuildNewsType.Promote:
					case eGuildNewsType.Demote:
						// parm_2 and parm_3 hold the old and new ranks as numbers. Each is cast to
						// eGuildMemberClass, and its name picks a "GuildPosition_" label; if
						// either fails to parse, the generic none message replaces the whole text.
						int Before, After;
						if (int.TryParse(parm_2, out Before) && int.TryParse(parm_3, out After))
						{
							string Class0 = LocalizeManager.Instance.GetMessage("GuildPosition_" + ((eGuildMemberClass)Before));
							string Class1 = LocalizeManager.Instance.GetMessage("GuildPosition_" + ((eGuildMemberClass)After));
							News = string.Format(News, parm_0, parm_1, Class0, Class1);
						}
						else
						{
							News = LocalizeManager.Instance.GetMessage("GuildPanel_NewsNone");
						}
						break;
					case eGuildNewsType.ProductLevelUp:
						string ItemName = string.Empty;
						// parm_0 is a research product ID mapped to an item. The item name fills
						// slot 0 only when the item is enabled; otherwise slot 0 stays empty.
						int ProductID;
						if (int.TryParse(parm_0, out ProductID))
						{
							int ItemId = ManagerData.GameData.GetGuildItemIdByProduct(ProductID);
							baseItem ItsItem = ManagerData.GameData.GetItem(ItemId);
							if (ItsItem.Enable)
							{
								ItemName = ItsItem.Name;
							}
						}
						News = string.Format(News, ItemName, parm_1, parm_2, parm_3);
						break;
					case eGuildNewsType.Create:
						// Slot 1 uses the player's own guild name rather than a news parameter.
						News = string.Format(News, parm_0, ManagerSave.Player.GuildInfo.GuildName);
						break;
					default:
						// Every other type passes the four parameters through unchanged and in
						// order.
						News = string.Format(News, parm_0, parm_1, parm_2, parm_3);
						break;
				}
				return News;
			}
		}

		public DateTime NewsTime
		{
			get { return DateTimeHelper.GetDateTime(time); }
		}

		public int SerialNumber
		{
			get { return sid; }
		}

		public eChatKind ChatKind
		{
			get { return (eChatKind)kind; }
		}

		/// <summary>
		/// For chat records the parameters are reused: parm_0 is the sender ID, parm_1 the name,
		/// parm_2 the message and parm_3 the avatar as JSON, as the properties below read them.
		/// </summary>
		public bool IsPlayerChat
		{
			get { return PlayerId == ManagerSave.Player.PlayerID; }
		}
		public string ChatMessage
		{
			get
			{
				return parm_2;
			}
		}


		public string PlayerName
		{
			get { return parm_1; }
		}

		public string PlayerId
		{
			get { return parm_0; }
		}

		public ResponsePlayerAvatar PlayerAvatar
		{
			get
			{
				// Parses the JSON again on each read, so every read returns a new object.
				return JsonUtility.FromJson<ResponsePlayerAvatar>(parm_3);
			}
		}
	}

	[Serializable]
	public class GuildProductInfo
	{
		public int product_id;// 研究ID
		public int product_lv;// 研究LV
		public int product_exp;// 該研究精煉值
		public int cute_id;// 研究所ID
	}

	[Serializable]
	public class GuildProductReward
	{
		public int id;
		public int count;
	}

	/// <summary>
	/// Response search guild.
	/// </summary>
	[Serializable]
	public class ResponseSearchGuild
	{
		public NetworkError error;// 結果錯誤代碼
		public List<GuildNetworkData> list; // guild 
		public List<GuildNetworkData> GuildList
		{
			get { return list ?? (list = new List<GuildNetworkData>()); }
		}

	}
	/// <summary>
	/// 公會結果
	/// </summary>
	[Serializable]
	public class ResponseGuildCommon
	{
		/// <summary>
		/// 結果錯誤代碼
		/// </summary>
		public NetworkError error;
	}

	/// <summary>
	/// 所屬公會查詢結構
	/// </summary>
	[Serializable]
	public class ResponseMyGuild
	{
		public NetworkError error;// 結果錯誤代碼
		public GuildNetworkData guild; // 所屬公會基本資訊
		public int member_lv;// 成員階級
		public GuildNetworkData register_guild; //退會注意事項公會
		public string re_reward_time;// 可獲取公會研究報酬時間
		public string re_product_time; // 可投研究時間
		public bool register_tips; // 公會出現異常注意事項
		public string best_memeber;
	}

	[Serializable]
	public class ResponseGetGuildMember
	{
		public NetworkError error;// 結果錯誤代碼
		public List<GuildMemberInfo> guild; // 成員情報
	}

	[Serializable]
	public class ResponseGuildNews
	{
		public NetworkError error;// 結果錯誤代碼
		public List<GuildNews> news;// 公會新聞
		public List<GuildNews> ItsNews
		{
			get
			{
				return news ?? (news = new List<GuildNews>());
			}
		}
		public string DisplayNewsList
		{
			get
			{
				// Each entry is followed by a newline, so the text ends with one, and an empty
				// list gives an empty string.
				string NewsText = string.Empty;
				for (int i = 0; i < ItsNews.Count; i++)
				{
					NewsText += ItsNews[i].DisplayNews;
					NewsText += "\n";
				}
				return NewsText;
			}
		}
	}

	[Serializable]
	public class ResponseGetProduct
	{
		public NetworkError error;// 結果錯誤代碼
		public List<GuildProductInfo> product_list;// 公會研究狀態
		public List<GuildProductReward> today_list;// 領取狀態
		public string re_reward_time;// 可獲取公會研究報酬時間
		public string re_product_time; // 可投資研究時間
		public int crystal; // 幻晶石
		public int coin;// 幻燭
	}

	[Serializable]
	public class ResponseGuildChat
	{
		public NetworkError error;// 結果錯誤代碼
		public string time;// 訊息發送時間
		public int sid;// 訊息編號
	}

	[Serializable]
	public class HomepageInfo
	{
		public int popularity;
		public string introduction;
	}

	[Serializable]
	public class HomepageMessage
	{
		public string player_id;
		public string player_name;
		public int character_id;
		public string msg;
		public string time;
	}

	/// <summary>
	/// 留言版結構
	/// </summary>
	[Serializable]
	public class ResponseBoardInfo
	{
		public NetworkError error;
		public HomepageInfo info;
		public List<HomepageMessage> msg;
	}

	/// <summary>
	/// 留言版資料
	/// </summary>
	public class MessageBoardInfo
	{
		public ResponseBoardInfo Info;
		public string PlayerName;
		public string PlayerId;
		/// <summary>
		/// Set to the current time in milliseconds when the object is created.
		/// </summary>
		public long GetTime = DateTimeHelper.DateTimeToMs(DateTimeHelper.DateTimeNow);
	}
}
