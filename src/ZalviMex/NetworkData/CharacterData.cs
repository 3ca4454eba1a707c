/*
 * Holds a character's fragment count and the experience results the server sends for a character.
 * CharacterFragmentData looks up the character's definition in ManagerData.GameData, caching it in
 * _info, and looks up the player's owned copy in ManagerSave.Player. It weighs both against the
 * fragment count to decide whether summoning or training is possible. CharacterExpData writes its
 * new values into the owned character and keeps the old ones for the difference properties, so
 * DoUpdateExp must run before those or GetInfoString are read.
 */
using System;

namespace ZalviMex.NetworkData
{
[Serializable]
public class CharacterFragmentData
{
	public const string CharFragmentKey = "character_fragment";
	public int character_id;
	public int character_count;

	public const string IdKey = "character_id";
	public const string CountKey = "character_count";

	// 增加角色快取資料

	private baseCharacter _info;
	
	public baseCharacter Info
	{
		get
		{
			// Fetches the definition again only when the cached one has a different ID, so a
			// changed character_id is picked up on the next read.
			if(_info.ID == character_id) return _info;
			_info = ManagerData.GameData.GetCharacter(character_id);
			return _info;
		}
	}

	// 解析角色狀態
	public unitCharacter GetCharacter()
	{
		return ManagerSave.Player.FindCharacter(character_id);
	}
	
	public bool CharcterExist
	{
		get { return GetCharacter() != null; }
	}

	public bool Summonable
	{
		get 
		{ 
			// Summoning is ruled out once the character is owned; otherwise, for example, 30
			// fragments against a SummonCount of 30 is enough.
			if(CharcterExist) return false;
			
			return FragmentCount >= Info.SummonCount; 
		}
	}

	public bool Trainingable
	{
		get
		{
			// 養成解鎖
			unitCharacter My = GetCharacter();
			// Training needs the owned character, at least TrainingCount fragments, training not
			// at maximum and IsAllTranningUnlock true; failing any of these returns false.
			if (My == null) return false;
			if(FragmentCount < Info.TrainingCount) return false;
			// 已經滿點 不可養成
			if (My.IsTrainingMax) return false;
			// 全開可以做
			if (My.IsAllTranningUnlock) return true;

			return false;
		}
	}
	
	public bool Useable
	{
		get { return Summonable || Trainingable; }
	}

	public E_Feature Feature
	{
		get { return Info.Feature; }
	}

	public int FragmentCount
	{
		get { return character_count; }
	}

	public int DataId
	{
		get { return character_id; }
	}
	
	public int SortJoinType
	{
		get
		{
			return (int)Info.JoinType;
		}
	}
}


[Serializable]
public class CharacterExpData
{
	public int character_id;
	public int character_level;
	public int character_exp;
	public int character_allexp;
	public string character_equip;

	public int OldLevel { get; set; }

	public int NewLevel
	{
		get { return character_level; }
	}

	public int OldExp { get; set; }

	public int NewExp
	{
		get { return character_exp; }
	}

	public int OldTotalExp { get; set; }

	public int NewTotalExp
	{
		get { return character_allexp; }
	}

	public int TotalExpDiff
	{
		get { return NewTotalExp - OldTotalExp; }
	}

	public int LevelDiff
	{
		get { return NewLevel - OldLevel; }
	}

	public bool IsLevelUp
	{
		get { return (NewLevel - OldLevel) > 0; }
	}

	public void DoUpdateExp()
	{
		// Reset
		OldLevel = 0;
		// Get Exist
		unitCharacter My = ManagerSave.Player.FindCharacter(character_id);
		// When the character is not owned, OldLevel stays 0 from the reset above, so LevelDiff
		// equals NewLevel.
		if (My == null) return;
		OldLevel = My.Level;
		My.Level = NewLevel;
		OldExp = My.Exp;
		My.Exp = NewExp;
		OldTotalExp = My.TotalExp;
		My.TotalExp = NewTotalExp;
		My.EquipUUID = character_equip;
	}

	public string GetInfoString()
	{
		string Result = string.Empty;
		// 有升級 顯示升級
		baseCharacter My = ManagerData.GameData.GetCharacter(character_id);
		// Example: OldLevel 4 and NewLevel 6 give the level-up line ending "4->6"; with no level
		// change and totals of 100 then 150, the experience line ends "+50".
		if(IsLevelUp)
			Result += string.Format("\n{0}{1} {2}->{3}", My.Name,LocalizeManager.Instance.GetMessage("Label_LevelUp"),OldLevel,NewLevel);
		else
			Result += string.Format("\n{0} {1}+{2}", My.Name,LocalizeManager.Instance.GetMessage("Label_Exp"), TotalExpDiff);

		return Result;
	}
}
}
