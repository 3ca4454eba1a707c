/*
 * Defines one skill's full setup: targeting, camera and motion settings, a secondary effect, a
 * mini-game add-on and five per-level parameter sets. The level held in LevelParam picks which set
 * CurrentParam and the value properties read and write. Reads clamp the level to 1..5. Description
 * text comes from localized templates and is filled through string.Format with the chosen level's
 * values. Training views also get the next level's changed values in green. Init, InitSkill and
 * InitEffect put the fields back to defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Util;
using ZalviMex;

[System.Serializable]
public struct baseSkill
{
	public const string LocalizeKeyName = "{0}_Name";
	public const string LocalizeKeyDescription = "{0}_Description";
	public const string LocalizeKeySimpleDesc = "{0}_SimpleDesc";

	public int ID;

	public baseLocalMessage LocalizeName;

	public baseLocalMessage LocalizeDescription;

	public baseLocalMessage LocalizeSimpleDesc;

	/// <summary>
	/// Current level of this skill; created with defaults the first time LevelParam is read while
	/// unset.
	/// </summary>
	private SkillLevelParam _levelParam;

	[SerializeField]
	private List<SkillParam> _Params;


	public E_SkillBaseKind SkillBaseKind;
	public E_SkillKind SkillKind;
	public E_Skill_Startup SkillStartup;
	public E_Skill_Target SkillTarget;
	public E_SkillCharPos SkillPos;
	public E_SkillCharAnim SkillAnim;
	public string EffectID;
	public string SubEffectID;
	public E_SkillKind_Target SkillKindTraget;
	public E_Skill_Amount SkillValueAmount;
	public int SkillCDTime;
	public E_Skill_CDAmount SkillCDTimeAmount;
	public bool UseEffectRound;
	public bool UseEffectSuccess;

	/// <summary>
	/// Mini-game settings attached to a skill; baseSkillHelper packs Value1 to Value3, both lists
	/// and Background into the game's JSON parameters.
	/// </summary>
	[System.Serializable]
	public struct AddFunction
	{
		public int Type;

		public int Value1;

		public int Value2;

		public int Value3;

		public List<string> mParmList;
		/// <summary>
		/// Created on first access, so code reading through ParmList or IntList never sees null.
		/// </summary>
		public List<string> ParmList
		{ get { return mParmList ?? (mParmList = new List<string>()); } }

		public List<int> mIntList;
		public List<int> IntList
		{ get { return mIntList ?? (mIntList = new List<int>()); } }

		public string Background;
	}

	public LaunchCondition LaunchCondition;
	public E_SkillKind EffectKind;
	public E_SkillKind_Target EffectKindTraget;
	public E_Skill_Amount EffectValueAmount;


	public LaunchCondition ExtraEffectCondition;
	public AddFunction AddFunc;
	public bool Enable;

	public eCameraMovementType CamMoveType;
	public eEffectSpawnPos SpawnPositionType;
	public eCameraShakeType CamShakeType;
	public eAttackShiftingType AttackShiftingType;
	public eAttackMovingType ForwardMovingType;
	public eAttackMovingType BackMovingType;
	public bool IsExtraEffectToSelf;

	public eSkillAddType EffectAddType;
	public bool IsDisableMainSkill;
	public bool UseEffectAfterAttack;
	public bool IsRemoveMark;
	public int EffectValueByMark;



	/// <summary>
	/// Falls back to empty text when no localized message is assigned, as Description and
	/// SimpleDescription also do.
	/// </summary>
	public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }

	public string KeyName { get { return string.Format(LocalizeKeyName, this.ID); } }

	public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }

	public string KeyDescription { get { return string.Format(LocalizeKeyDescription, this.ID); } }

	public string SimpleDescription { get { return LocalizeSimpleDesc == null ? string.Empty : LocalizeSimpleDesc.GetMessage(); } }

	public string KeySimpleDesc { get { return string.Format(LocalizeKeySimpleDesc, this.ID); } }
	
	/// <summary>
	/// Fills the template as {0} range name, {1} skill value, {2} passive use chance, {3} effect
	/// value, {4} effect rounds, {5} effect success.
	/// </summary>
	public string GetLevelDesc(int inLevel)
	{
		 SkillParam levelParam = GetLevelParam(inLevel);
		return string.Format(Description, levelParam.RangeName, levelParam.SkillValue, levelParam.PassiveUseChance, levelParam.EffectValue, levelParam.EffectRound, levelParam.EffectSuccess);
	}

	/// <summary>
	/// Below level 5, each value is followed by the next level's value in green parentheses when
	/// the two differ. For example, SkillValue 10 at level 2 and 12 at level 3 gives
	/// 10&lt;color=#00BB00&gt;(12)&lt;/color&gt;. Level 5 and up has no next level, so the plain
	/// level text is returned.
	/// </summary>
	public string GetLevelTrainingDesc(int inLevel)
	{
		if(inLevel < 5)
		{
			var levelParam = GetLevelParam(inLevel);
			var nextLevelParam = GetLevelParam(inLevel + 1);

			// Range is compared as an enum value but shown through its RangeName text.
			var range = levelParam.RangeName + ( levelParam.Range == nextLevelParam.Range ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.RangeName));
			var skillValue = levelParam.SkillValue + ( levelParam.SkillValue == nextLevelParam.SkillValue ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.SkillValue));
			var passiveUseChance = levelParam.PassiveUseChance + ( levelParam.PassiveUseChance == nextLevelParam.PassiveUseChance ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.PassiveUseChance));
			var effectValue = levelParam.EffectValue + ( levelParam.EffectValue == nextLevelParam.EffectValue ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.EffectValue));
			var effectRound = levelParam.EffectRound + ( levelParam.EffectRound == nextLevelParam.EffectRound ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.EffectRound));
			var effectSuccess = levelParam.EffectSuccess + ( levelParam.EffectSuccess == nextLevelParam.EffectSuccess ? string.Empty : string.Format("<color=#00BB00>({0})</color>", nextLevelParam.EffectSuccess));

			return string.Format(Description, range, skillValue, passiveUseChance, effectValue, effectRound, effectSuccess);
		}
		else
		{
			return GetLevelDesc(inLevel);
		}
	}

	public string GetLevelSimpleDesc(int inLevel)
	{
		SkillParam levelParam = GetLevelParam(inLevel);
		return string.Format(SimpleDescription, levelParam.RangeName, levelParam.SkillValue, levelParam.PassiveUseChance, levelParam.EffectValue, levelParam.EffectRound, levelParam.EffectSuccess);
	}

	public string LevelDesc { get { return GetLevelDesc(LevelParam.Level); } }
	public string TrainingDesc { get { return GetLevelTrainingDesc(LevelParam.Level); } }
	public string LevelSimpleDesc { get { return GetLevelSimpleDesc(LevelParam.Level); } }

	public SkillLevelParam LevelParam
	{
		get 
		{
			return _levelParam ?? (_levelParam = new SkillLevelParam());
		}

		set 
		{
			_levelParam = value;
		}
	}

	public List<SkillParam> Params
	{	
		get
		{
			// Five slots, one per level 1 to 5, filled with default parameters on first access
			// when nothing was serialized.
			return _Params ?? (_Params = new List<SkillParam>() { new SkillParam(), new SkillParam(), new SkillParam(), new SkillParam(), new SkillParam() });
		}
	}

	public SkillParam CurrentParam
	{
		get
		{
			return GetLevelParam(LevelParam.Level);
		}
	}

	/// <summary>
	/// Out-of-range levels clamp before indexing: 0 or less reads level 1 (index 0), and 7 reads
	/// level 5 (index 4).
	/// </summary>
	public SkillParam GetLevelParam(int inLevel)
	{
		int level = Mathf.Clamp(inLevel, 1, 5);
		return Params[level-1];
	}

	public E_Skill_Range SkillRange 
	{
		get 
		{
			return CurrentParam.Range;
		}

		// Takes the current slot, changes one field and stores it back at index Level-1 without
		// clamping, so Level must be 1..5 when setting; the setters below follow the same pattern.
		set 
		{
			SkillParam param = CurrentParam;
			param.Range = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public int SkillValue 
	{
		get 
		{
			return CurrentParam.SkillValue;
		}

		set 
		{
			SkillParam param = CurrentParam;
			param.SkillValue = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public int UseChance 
	{
		get 
		{
			return CurrentParam.PassiveUseChance;
		}

		set 
		{
			SkillParam param = CurrentParam;
			param.PassiveUseChance = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public int EffectValue 
	{
		get 
		{
			return CurrentParam.EffectValue;
		}

		set 
		{
			SkillParam param = CurrentParam;
			param.EffectValue = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public int EffectRound 
	{
		get 
		{
			return CurrentParam.EffectRound;
		}

		set 
		{
			SkillParam param = CurrentParam;
			param.EffectRound = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public int EffectSuccess 
	{
		get 
		{
			return CurrentParam.EffectSuccess;
		}

		set 
		{
			SkillParam param = CurrentParam;
			param.EffectSuccess = value;
			Params[this.LevelParam.Level-1] = param;
		}
	}

	public string ShowDescription
	{
		get 
		{
			string changedText = string.Empty;
			if (string.IsNullOrEmpty(this.Description) == false)
			{
				// Uses its own argument order, unlike GetLevelDesc: {0} SkillValue, {1}
				// EffectValue, {2} EffectSuccess, {3} EffectRound, {4} the launch condition's
				// SpecifiedValue.
				changedText = string.Format(this.Description, this.SkillValue, this.EffectValue, this.EffectSuccess, this.EffectRound, this.LaunchCondition.SpecifiedValue);
			}

			string description = changedText;
			string result = string.Empty;
			if (string.IsNullOrEmpty(description) == false)
			{
				changedText = string.Empty;

				// Rebuilds the text around [c]id[/c] markers: plain text is kept, and each id
				// between markers is parsed with int.Parse and replaced by that character's Name.
				// For example, Meet [c]3[/c] becomes Meet followed by character 3's name. A
				// non-numeric id throws.
				do 
				{
					changedText += buhoCryptography.CutStrBeforeKey(ref description, "[c]");
					if (string.IsNullOrEmpty(description))
						break;

					result = buhoCryptography.CutStrBeforeKey(ref description, "[/c]");
					changedText += ManagerData.GameData.GetCharacter(int.Parse(result)).Name;

				} while (string.IsNullOrEmpty(description) == false);

				// After the character names are in, the player-name token is swapped for the saved
				// player's name.
				changedText = changedText.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
			}

			return changedText;
		}
	}

	/// <summary>
	/// AddFunc.Type counts from 1 against the enum, so Type 1 gives enum value 0.
	/// </summary>
	public E_AddFuncType LittleGameType { get { return (E_AddFuncType)(this.AddFunc.Type - 1); } }

	/// <summary>
	/// Resets to an enabled, initiative attack on the other side with no cooldown; the two group
	/// resets below clear the main skill and secondary effect fields, and fresh localized messages
	/// replace old ones.
	/// </summary>
	public void Init()
	{
		this.SkillBaseKind = E_SkillBaseKind.Attack;
		this.SkillStartup = E_Skill_Startup.Initiative;
		this.SkillTarget = E_Skill_Target.OtherSide;
		this.SkillPos = E_SkillCharPos.TargetPos;
		this.SkillAnim = E_SkillCharAnim.Skill_01;
		this.EffectID = string.Empty;
		this.SubEffectID = string.Empty;
		this.SkillCDTime = 0;
		this.SkillCDTimeAmount = E_Skill_CDAmount.Round;

		this.UseEffectRound = false;
		this.UseEffectSuccess = false;
		this.LaunchCondition.Init();
		this.InitSkill();
		this.InitEffect();
		


		this.Enable = true;
		LocalizeName = new baseLocalMessage();
		LocalizeDescription = new baseLocalMessage();
		LocalizeSimpleDesc = new baseLocalMessage();
	}

	/// <summary>
	/// Clears the main skill's kind, target and amount unit plus every camera, spawn-position and
	/// movement setting.
	/// </summary>
	public void InitSkill()
	{
		this.SkillKind = E_SkillKind.None;
		this.SkillKindTraget = E_SkillKind_Target.None;
		this.SkillValueAmount = E_Skill_Amount.Unit;


		this.CamMoveType = eCameraMovementType.None;
		this.SpawnPositionType = eEffectSpawnPos.None;
		this.CamShakeType = eCameraShakeType.None;
		this.AttackShiftingType = eAttackShiftingType.None;
		this.ForwardMovingType = eAttackMovingType.None;
		this.BackMovingType = eAttackMovingType.None;
	}

	/// <summary>
	/// Clears the secondary effect, including its launch condition, mark options and add mode,
	/// which returns to Replace.
	/// </summary>
	public void InitEffect()
	{
		this.EffectKind = E_SkillKind.None;
		this.EffectKindTraget = E_SkillKind_Target.None;
		this.EffectValueAmount = E_Skill_Amount.Unit;
		this.EffectAddType = eSkillAddType.Replace;
		this.ExtraEffectCondition.Init();
		this.IsExtraEffectToSelf = false;
		this.IsDisableMainSkill = false;
		this.UseEffectAfterAttack = false;
		this.IsRemoveMark = false;
		this.EffectValueByMark = 0;
	}
	
	/// <summary>
	/// Copies the current level's values into every slot, so all levels end up equal; all values
	/// are read before the loop, so overwriting the source slot loses nothing.
	/// </summary>
	public void InitTraningPara()
	{
		SkillParam tAddPara;
		tAddPara = new SkillParam();

		tAddPara.Range = this.SkillRange;
		tAddPara.SkillValue = this.SkillValue;
		tAddPara.PassiveUseChance = this.UseChance;
		tAddPara.EffectValue = this.EffectValue;
		tAddPara.EffectRound = this.EffectRound;
		tAddPara.EffectSuccess = this.EffectSuccess;

		for (int i = 0; i < this.Params.Count; i++)
		{
			Params[i] = tAddPara;
		}
	}
}
