/*
 * Holds a skill's range and effect numbers and converts them to and from a flat JSON object.
 */
using UnityEngine;

[System.Serializable]
public struct SkillParam
{
	public E_Skill_Range Range;	// 스킬유효범위
	public int SkillValue;		// 액티브: 스킬기력소모량 / 패시브: 패시브 발동 확률
	public int PassiveUseChance; // 스킬 사용 확률
	public int EffectValue;		// 스킬효과수치(수치사용시), 스킬효과확률(%사용시)
	public int EffectRound;		// 스킬효과 턴수
	public int EffectSuccess;	// 스킬효과 발동 확률(0~100, 100이 기본)

	public string RangeName
	{
		get
		{
			// The range is shown through a key built from the enum's integer value. For example, a
			// Range of 2 looks up "SkillRange_2".
			return LocalizeManager.Instance.GetMessage("SkillRange_" + (int)Range);
		}
	}

	/// <summary>
	/// Reads the same six field names that ToJson writes, so a ToJson result read back here gives
	/// the same values. Range is stored as its integer value.
	/// </summary>
	public void FromJson(JSONObject inJson)
	{
		Range = (E_Skill_Range)inJson.GetIntValue("Range");
		SkillValue = inJson.GetIntValue("SkillValue");
		PassiveUseChance = inJson.GetIntValue("PassiveUseChance");
		EffectValue = inJson.GetIntValue("EffectValue");
		EffectRound = inJson.GetIntValue("EffectRound");
		EffectSuccess = inJson.GetIntValue("EffectSuccess");
	}

	public JSONObject ToJson()
	{
		var tData = new JSONObject();
		tData.AddField("Range", (int)Range);
		tData.AddField("SkillValue", SkillValue);
		tData.AddField("PassiveUseChance", PassiveUseChance);
		tData.AddField("EffectValue", EffectValue);
		tData.AddField("EffectRound", EffectRound);
		tData.AddField("EffectSuccess", EffectSuccess);
		return tData;
	}
}
