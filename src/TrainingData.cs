/*
 * Holds a character's training ranks and turns them into level caps and skill levels, using tuning
 * values from the game data. CharacterData is the serialized form whose rank fields SetData reads;
 * other SetData overloads take JSON or another TrainingData. GetMaxLevel and GetSkillLevel combine
 * the stored ranks with those parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterData
{
	public int               character_id;
	public int               character_level;
	public int               character_exp;
	public int               character_allexp;
	public string            character_equip;
	public int               character_appetite;
	public int               character_mood;
	public int               character_rank_lv;
	public string            custom_name;
    public List<int>         character_rank_skill;  
}


//持有角色最大等級&技能等級
public class TrainingData 
{
	public const string JsonCharcterKey="character_rank_lv";
	public int CharacterTraining;
	public static int    MaxMaxLevel
	{
		// Returns 99 only when the game data isn't loaded yet.
		get
		{
			if (ManagerData.GameData == null)
				return 99;
			return ManagerData.GameData.GetParameterInt("CharacterMaxLevel", 0);
		}
	}

	public static int    JoinMaxLevel(eJoinType inJoin)
	{
		if (ManagerData.GameData == null)
			return 99;
		// The key gets the join type's integer value appended, so a join type with value 2 reads
		// CharacterMaxLevel_2.
		return ManagerData.GameData.GetParameterInt("CharacterMaxLevel_"+(int)inJoin, 0);	
	}

	public const string JsonSkillKey="character_rank_skill";
	public int[] SkillTraining=new int[3];
	public const int SkillMaxLevel = 5;

	public static  int TrainingSkillLevel
	{
		// Unlike the level caps above, this reads GameData without a null check.
		get
		{
			return ManagerData.GameData.GetParameterInt ("TrainingSkillLevel", 0);
		}
	}
	public static int TrainingCharacterLevel
	{
		get
		{
			return ManagerData.GameData.GetParameterInt ("TrainingCharacterLevel", 0);
		}
	}
	public void SetData (JSONObject inCharacterJson)
	{
		CharacterTraining = inCharacterJson.GetIntValue(JsonCharcterKey);

		// If the skill key is missing, SkillTraining keeps whatever it held. Entries past the
		// third are ignored.
		if(inCharacterJson.HasField(JsonSkillKey))
		{
			var jArray = inCharacterJson[JsonSkillKey];
			for (int i = 0; i < jArray.Count; i++)
			{
				if(i< 3)
				{
					SkillTraining[i] = jArray[i].IntNum;
				}
			}
		}
	}

    public void SetData(CharacterData inData)
    {
        CharacterTraining = inData.character_rank_lv;
        SkillTraining = new int[3];
        // A null or short list leaves the missing ranks at 0.
        for (var iLoop = 0; iLoop < 3; ++iLoop)
        {
            if(inData.character_rank_skill!=null&&inData.character_rank_skill.Count>iLoop)
            {
                SkillTraining[iLoop] = inData.character_rank_skill[iLoop];
            }
            else
            {
                SkillTraining[iLoop] = 0;
            }
        }
    }

    public void SetData(TrainingData inOther)
    {
		// A null source resets both the character rank and the skill ranks to zero instead of
		// throwing.
		if(inOther==null)
		{
			CharacterTraining = 0;
            SkillTraining = new int[3];
            return;
        }
        CharacterTraining = inOther.CharacterTraining;
        SkillTraining = new int[3];
        for(var iLoop = 0; iLoop < 3; ++iLoop)
        {
            if (inOther.SkillTraining != null && inOther.SkillTraining.Length > iLoop)
            {
                SkillTraining[iLoop] = inOther.SkillTraining[iLoop];
            }
            else
            {
                SkillTraining[iLoop] = 0; 
            }
        }
    }


	public int GetMaxLevel(eJoinType inJoinType)
	{
		// Example: a join cap of 50 plus two character ranks at 5 levels each gives 60, which is
		// then clamped to the range 0 to MaxMaxLevel.
		var tmpnNewLvl = JoinMaxLevel (inJoinType) + CharacterTraining * TrainingCharacterLevel;
		return Mathf.Clamp(tmpnNewLvl, 0 , MaxMaxLevel);
	}
		
	public int GetSkillLevel(int inIndex)
	{
		// inIndex must be 0 to 2. A rank of 2 with TrainingSkillLevel 1 gives level 3.
		return 1 + SkillTraining [inIndex] * TrainingSkillLevel;
	}

}
