/*
 * Models battle and pet team selections and tracks changes. TeamsData owns three BattleTeamData,
 * each a list of member ids where 0 marks an empty slot. TeamsData reports IsDirty when its own
 * selection or any team has changed, and copies made through Clone or SetValue start clean.
 * TeamData converts a raw team_info payload to arrays, and the request and response classes carry
 * TeamsData to and from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex
{
	namespace NetworkData
	{
		public class TeamData
		{
			public const int MemberCount = 4;
			public const int BattleTeamCount = 3;

			public int team_index;
			public List<List<int>> team_info;

			#region 仅限客户端
			/// <summary>
			/// Needs at least four team_info lists. The first BattleTeamCount arrays are resized to
			/// BattleTeamData.MemberCount, padding with zeros or cutting extras, while the fourth
			/// keeps its length. E.g. [5, 7] becomes [5, 7, 0, 0].
			/// </summary>
			public int[][] ToTeamsArray()
			{
				int[][] result = new int[][]
				{
					team_info[0].ToArray(), team_info[1].ToArray(), team_info[2].ToArray(), team_info[3].ToArray()
				};
				for (int i = 0; i < BattleTeamCount; ++i)
					Array.Resize(ref result[i], BattleTeamData.MemberCount);
				return result;
			}
			#endregion
		}

		public class TeamsData
		{
			public const int BattleTeamCount = 3;

			public int team_index;
			public List<BattleTeamData> battle_teams;
			#region 仅限客户端
			public TeamsData()
			{
				team_index = 0;
				battle_teams = new List<BattleTeamData>{ new BattleTeamData(), new BattleTeamData(), new BattleTeamData() };
				SelfDirty = false;
			}

			public TeamsData(TeamsData inOther)
			{
				SetValue(inOther);
			}

			public bool SelfDirty { get; protected set; }

			public bool IsDirty {
				get {
					return SelfDirty || battle_teams[0].SelfDirty || battle_teams[1].SelfDirty || battle_teams[2].SelfDirty;
				}
			}

			/// <summary>
			/// Does not clear SelfDirty. Each team's Reset sets Leader through its property, which
			/// marks every team dirty.
			/// </summary>
			public void Reset()
			{
				team_index = 0;

				foreach (BattleTeamData data in battle_teams)
				{
					data.Reset();
				}
			}


			/// <summary>
			/// The modulo keeps any non-negative index in range, e.g. 4 selects team 1.
			/// </summary>
			public BattleTeamData CurrentTeam { get { return battle_teams[team_index % BattleTeamCount]; } }

			public int CurrentTeamMemberCount { get { return CurrentTeam.members.Count; } }

			public TeamsData Clone() { return new TeamsData(this); }

			public void SetValue(TeamsData inOther)
			{
				team_index = inOther.team_index;

				// Each team is rebuilt through the copy constructor, so edits to this copy do not
				// reach inOther, and the copies start clean.
				battle_teams = new List<BattleTeamData>
				{
					new BattleTeamData(inOther.battle_teams[0]),
					new BattleTeamData(inOther.battle_teams[1]),
					new BattleTeamData(inOther.battle_teams[2])
				};

				SelfDirty = false;
			}

			/// <summary>
			/// The early return compares the raw index with the stored one before the modulo is
			/// applied, e.g. 4 stores 1 and marks dirty.
			/// </summary>
			public void SetCurrentTeam(int inIndex)
			{
				if (team_index == inIndex)
					return;
				team_index = inIndex % BattleTeamCount;
				SelfDirty = true;
			}
			#endregion
		}
		public class BattleTeamData
		{
			public const int MemberCount = 4;

			/// <summary>
			/// A slot index into members, not a member id; LeaderId reads the id in that slot.
			/// </summary>
			public int leader;

			public List<int> members;
			#region 仅限客户端

			public BattleTeamData()
			{
				members = new List<int>() { 0, 0, 0, 0 };
				SelfDirty = false;
			}

			public BattleTeamData(BattleTeamData inOther)
			{
				leader = inOther.leader;
				members = new List<int>(inOther.members);
				SelfDirty = false;
			}

			public bool SelfDirty { get; protected set; }

			public void Reset()
			{
				Leader = 0;
				// Leaves slot 0 holding 11001 and the other slots empty.
				members = new List<int>(){11001, 0, 0, 0};
			}

			public void ResetForTutorial()
			{
				Leader = 0;
				members = new List<int>() { 11001, 0, 0, 0 };
			}

			public int Leader
			{
				get { return leader; }
				set
				{
					leader = value;
					SelfDirty = true;
				}
			}

			public int LeaderId {  get { return members[Leader]; } }

			public bool Contains(int inId)
			{
				return members.Contains(inId);
			}

			public void Remove(int inId)
			{
				for (int i = 0; i < members.Count; i++)
				{
					if (members[i] == inId)
					{
						members[i] = 0;
						SelfDirty = true;
					}
				}
			}

			public bool IsFull
			{
				get
				{
					foreach (int u in members)
					{
						if (u <= 0)
							return false;
					}
					return true;
				}
			}

			/// <summary>
			/// Places the id in inSlot and clears it from every other slot, so Add keeps an id in
			/// at most one slot. E.g. [5, 7, 0, 0] with Add(2, 5) gives [0, 7, 5, 0]; an
			/// out-of-range slot only clears the id.
			/// </summary>
			public void Add(int inSlot, int inId)
			{
				for (int i = 0; i < members.Count; i++)
				{
					if (i == inSlot)
					{
						members[i] = inId;
					}
					else if (members[i] == inId)
					{
						members[i] = 0;
					}
				}
				SelfDirty = true;
			}

			/// <summary>
			/// Drops only zeros; negative ids stay in the result.
			/// </summary>
			public List<int> SelectedList
			{
				get
				{
					List<int> result = members.ToList();
					result.RemoveAll(x => x == 0);
					return result;
				}
			}

			public bool IsEmpty
			{
				get
				{
					foreach (int u in members)
					{
						if (u > 0)
							return false;
					}
					return true;
				}
			}
			#endregion
		}
		public class PetTeamData
		{
			public List<int> pets;
			#region 仅限客户端
			public PetTeamData()
			{
				pets = new List<int>() { 0, 0, 0, 0, 0, 0, 0, 0 };
				SelfDirty = false;
			}

			public PetTeamData(PetTeamData inOther)
			{
				pets = new List<int>(inOther.pets);
				SelfDirty = false;
			}

			public bool SelfDirty { get; protected set; }

			/// <summary>
			/// Zeroes every slot holding the id, and marks dirty even when none matched.
			/// </summary>
			public void Remove(int inId)
			{
				for (int i = 0; i < pets.Count; i++)
				{
					if (pets[i] == inId)
					{
						pets[i] = 0;
						SelfDirty = true;
					}
				}
				SelfDirty = true;
			}

			public void Add(int inSlot, int inId)
			{
				for (int i = 0; i < pets.Count; i++)
				{
					if (i == inSlot)
					{
						pets[i] = inId;
					}
					else if (pets[i] == inId)
					{
						pets[i] = 0;
					}
				}
				SelfDirty = true;
			}

			/// <summary>
			/// Counts slots holding positive ids.
			/// </summary>
			public int UsedCount
			{
				get
				{
					int r = 0;
					foreach (int i in pets)
					{
						if (i > 0)
							r++;
					}
					return r;
				}
			}

			public bool Contains(int inId)
			{
				return pets.Contains(inId);
			}

			public List<int> SelectedList
			{
				get
				{
					List<int> result = pets.ToList();
					result.RemoveAll(x => x == 0);
					return result;
				}
			}
			#endregion
		}

		public class RequestSaveTeamup
		{
			public TeamsData teams;
		}

		public class ResponseSaveTeamup
		{
			public NetworkError error;
			public TeamsData teams;
		}


	}

}
