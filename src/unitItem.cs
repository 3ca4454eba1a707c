using System;
using ZalviMex.NetworkData;

/// <summary>
/// An item the player owns: a table row from the Items table with the owned count.
/// </summary>
[Serializable]
public class unitItem
{
    public string UUID = string.Empty;
    public int OwnerCount;
    public baseItem Info = new baseItem();

    public int DataID { get { return Info == null ? 0 : Info.ID; } }
    public string Name { get { return Info.Name; } }
    public string Description { get { return Info.Description; } }
    public string Picture { get { return Info.Picture; } }
    public E_Property Property { get { return Info.Property; } }
    public int Star { get { return Info.Star; } }
    public bool IsAttackTypeIcon { get { return Info.IsAttackTypeIcon; } }
    public int Level = 1;
    public int MaxLevel { get { return Info.MaxLevel; } }
    public bool IsMaxLevel { get { return Level >= MaxLevel; } }

    /// <summary>The item's skills from the Skills table, empty slots (id 0 or less) left out.</summary>
    public baseSkill[] SkillInfo
    {
        get
        {
            if (Info == null || Info.SkillID == null)
                return new baseSkill[0];
            return Array.ConvertAll(Array.FindAll(Info.SkillID, x => x > 0), x => ManagerData.GameData.GetSkill(x));
        }
    }

    public void Item_SetInfo(int inDataId)
    {
        Info = ManagerData.GameData.GetItem(inDataId) ?? new baseItem();
    }

    public void SetData(ItemData inData)
    {
        Item_SetInfo(inData.item_id);
        UUID = inData.item_uuid;
        OwnerCount = inData.item_count;
    }
}
