using System;

/// <summary>
/// One item of the Items table.
/// </summary>
[Serializable]
public class baseItem
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;

    public int ID;
    public bool Enable = true;
    public E_Property Property = E_Property.None;
    public int Star;
    public int MaxLevel = 1;
    /// <summary>Shows the attack-type icon instead of the property in the item info.</summary>
    public bool IsAttackTypeIcon;
    public string IconID = string.Empty;
    public string Picture = string.Empty;
    /// <summary>Seconds the item needs between two uses in a battle; 0 for none.</summary>
    public float CoolDownTime;
    /// <summary>The skills the item uses (Skills table ids); 0 or less is an empty slot.</summary>
    public int[] SkillID = new int[0];
    /// <summary>Cost of each level above 1 (mix items level up in MixLevelPanel).</summary>
    public baseItemLevel[] LevelCosts = new baseItemLevel[0];

    /// <summary>An attack item: one of its skills acts on the other side.</summary>
    public bool IsAttackType
    {
        get
        {
            for (int i = 0; i < SkillID.Length; i++)
            {
                if (SkillID[i] > 0 && ManagerData.GameData.GetSkill(SkillID[i]).SkillTarget == E_Skill_Target.OtherSide)
                    return true;
            }
            return false;
        }
    }

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
}
