/*
 * Request and response shapes for a character interaction. The request carries the action,
 * character and score, and the response returns mood, level, experience, affection amount, next
 * allowed time and any reward. Nothing here sets the four Diff properties.
 */
using System;

namespace ZalviMex.NetworkData
{
	public class ReqeustInteractive
	{
		public int action;
		public int character_id;
		public int score;
	}

	public class ResponseInteractive
	{
		public NetworkError error;// 錯誤
		public int type;// 行動類型
		public string time;// 操作時間
		public int character_id;// 角色ID
		public int character_mood;// 心情
		public int character_lv;// 等級
		public int character_exp;// 經驗值
		public int character_totalexp;// 累計經驗值
		public int amount;// 好感度
		public string retime;// 可執行時間
		public RewardData reward; // 收到好感度道具獎勵
		public EInteractiveAction Action
		{
			get { return (EInteractiveAction)type; }
		}

		public int AmountDiff
		{
			get;
			set;
		}

		public int MoodDiff
		{
			get;
			set;
		}

		public int TotalExpDiff
		{
			get;
			set;
		}

		public int LevelDiff
		{
			get;
			set;
		}

	}

}
