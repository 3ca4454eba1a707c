using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace ZalviMex.NetworkData
{
	/// <summary>
	/// 招募結構
	/// </summary>
	[Serializable]
	public class RecruitInfo
	{
		public const string RecruitAccKey = "Recruit_acc";
		public const string RecruitInfoKey = "recruit_info";

		public int officer;// 招募官火燭ID
		public int status;// 招募狀態 0:未招募 1:招募中 2:面試中
		public string work_time;// 作業可完成的時間
		public List<CandidateInfo> candidates;// 候選人陣列 0:未面試 1:面試過

		/// <summary>
		/// Shallow copy: the clone shares the same candidates list, so clearing one clears the
		/// other.
		/// </summary>
		public RecruitInfo Clone()
		{
			return MemberwiseClone() as RecruitInfo;
		}

		public List<CandidateInfo> CandidateList
		{
			get
			{
				return candidates ?? (candidates = new List<CandidateInfo>());
			}
		}

		// 招募中
		public bool IsRecruiting
		{
			get { return status == 1; }
		}
		// 面試中
		public bool IsInterview
		{
			// Requires status 2 and at least one candidate. A status of 2 with no candidates reads
			// as not interviewing.
			get { return candidates != null && candidates.Count > 0 && status == 2; }
		}

		/// <summary>
		/// Gets the status.
		/// </summary>
		/// <value>The status.</value>
		public eRecruitStatus Status
		{
			get
			{
				return (eRecruitStatus)status;
			}
		}
		/// <summary>
		/// Gets the finisg now crystal.
		/// </summary>
		/// <value>The finisg now crystal.</value>
		public int FinishNowCrystal
		{
			// Crystals to finish now: one per started block of iAcc seconds. 180 is passed as the
			// fallback block length. With 180 and 400 s left: 400/180 = 2, remainder 40, so 3.
			// Under one full block (e.g. 100 s) it costs 0.
			get
			{
				int Result = 0;
				int iAcc = ManagerData.GameData.GetParameterInt(RecruitAccKey, 180);
				int Left = DateTimeHelper.GetLeftSeconds(work_time);
				if (Left < iAcc)
				{
					return Result;
				}
				Result = Left / iAcc;
				Result += Left % iAcc > 0 ? 1 : 0;
				return Result;
			}
		}

		/// <summary>
		/// Clears the candidates in place, which also affects any shallow clone.
		/// </summary>
		public void Reset()
		{
			CandidateList.Clear();
			status = (int)eRecruitStatus.None;
			officer = 0;
			work_time = string.Empty;
		}

		/// <summary>
		/// Indices at or past the end are ignored. Status 1 marks the candidate as interviewed.
		/// </summary>
		public void SetCandidateDone(int inIdx)
		{
			if (inIdx >= CandidateList.Count)
				return;

			CandidateList[inIdx].status = 1;
		}

		/// <summary>
		/// True when no candidate has status 0, including when the list is empty.
		/// </summary>
		public bool IsFinishInterview
		{
			get
			{
				List<CandidateInfo> CL = CandidateList;
				for (int i = 0; i < CL.Count; i++)
				{
					if (CL[i].status == 0)
					{
						return false;
					}
				}
				return true;
			}
		}
	}

	[Serializable]
	public class CandidateInfo
	{
		public int id;// 候選人ID
		public int status;// 面試狀態 0:未面試 1:面試過
	}

	[Serializable]
	public class RequestRecruit
	{
		public int mode;// 招募模式 0:普通 1:付費
		public int character_id;// 火燭ID
	}

	[Serializable]
	public class RequestInverview
	{
		public int index;//候選者快取序
		public int action;//面試動作 0:放棄 1:面試 2:面試後招募 3:完成
	}

	/// <summary>
	/// 招募請求結果
	/// </summary>
	[Serializable]
	public class ResponseRecruitResult
	{
		public NetworkError error;// 結果錯誤代碼
		public int crystal;// 幻想結晶石
		public RecruitInfo recruit_info;// 招募情報

		public RecruitInfo MyRecruit
		{
			get { return recruit_info; }
		}
	}

	[Serializable]
	public class ResponseInterview
	{
		public NetworkError error;// 結果錯誤代碼
		public TicketData ticket;// 招募券
		public RewardData reward;// 獲得道具
		public int crystal;// 幻想結晶石
	}

	/// <summary>
	/// Response event money recruit finish now.
	/// </summary>
	[Serializable]
	public class ResponseRecruitFinishNow
	{
		public NetworkError error;// 結果錯誤代碼
		public int crystal;// 幻想結石
		public RecruitInfo recruit_info;// 招募資訊
		public TicketData ticket;

		public RecruitInfo MyRecruit
		{
			get { return recruit_info; }
		}
	}
}
