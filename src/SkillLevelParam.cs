/*
 * Holds a skill slot's unlock level and its training level. It answers whether the skill is locked
 * and whether training to the next level is already unlocked, using the SkillTrainingInfo
 * grow-class table.
 */
using System;

[Serializable]
public class SkillLevelParam
{
	public int UnlockLevel;
	public int SkillPosition;
	public int MaxLevel = 5;
	public int Level = 1;

	public bool IsLock(int inCharacterLevel)
	{
		return UnlockLevel > inCharacterLevel;
	}

	public bool IsTranningUnlock(int inCharacterLevel)
	{
		if (Level >= MaxLevel)
		{
			return true;
		}
		var tGrowClass = ManagerData.GameData.GetGlowClass(E_GrowClass.SkillTrainingInfo);
		// The table row is Level minus one, clamped at 0. So both Level 0 and Level 1 read row 0,
		// and Level 3 reads row 2.
		var tClassList = tGrowClass.ClassList[Level < 1 ? 0 : Level - 1];
		var tLockLevel = tClassList.GetSkillTrainingLockLevel(SkillPosition);
		return inCharacterLevel >= tLockLevel;
	}
}
