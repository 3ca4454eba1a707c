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
}
