using System;
using System.Collections.Generic;

/// <summary>
/// The character an enemy appears as: its id, level, equipment and skill levels.
/// </summary>
[Serializable]
public class AvatarSetting
{
    public int ID;
    public int Level = 1;
    public int EquipID;
    public int EquipLevel = 1;
    public List<int> SkillLv = new List<int>();

    /// <summary>A character made from this setting: its id at its level (for icons).</summary>
    public unitCharacter NewUnitCharacter
    {
        get
        {
            unitCharacter character = new unitCharacter();
            character.SetData(ID);
            character.Level = Level;
            return character;
        }
    }

    /// <summary>Takes the id and level of inCharacter; the equipment is left to the caller.</summary>
    public void Set(unitCharacter inCharacter)
    {
        ID = inCharacter.DataID;
        Level = inCharacter.Level;
    }
}
